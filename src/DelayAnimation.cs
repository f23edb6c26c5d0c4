/*
 * Waits a set number of seconds with no target, returning true from Update until elapsed time
 * exceeds the duration.
 */
using UnityEngine;

public class DelayAnimation : ObjectAnimation<object> {
	private float elapsedTime;
	private float duration;
	
	public DelayAnimation(float duration) : base(null) {
		this.duration = duration;
	}
	
	public override void Start() {
		elapsedTime = 0;
	}
	
	public override bool Update() {
		elapsedTime += Time.deltaTime;
		return (elapsedTime <= duration);
	}
}
