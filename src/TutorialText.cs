using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tutorial line of a level, on the Text of the same object.
/// </summary>
public class TutorialText : AnimatedBehaviour {

	public void Show(string text) {
		GetComponent<Text>().text = text;
		StopAllAnimations();
		Run(new CanvasTextFadeToAnimation(transform, 0.5f, 1f));
	}

	public void Hide() {
		StopAllAnimations();
		Run(new CanvasTextFadeToAnimation(transform, 0.5f, 0f));
	}
}
