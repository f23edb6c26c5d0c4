using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests {
	[Fact]
	public void SplashPlaysItsSoundAndOpensTheTitle() {
		Session s = new Session().Do("wait 5");
		Assert.Equal("Main", Engine.sceneName);
		Assert.Contains("QuavaTo", AudioSource.played);
	}
}
