/*
 * Tweens a camera's orthographic size linearly from its Start value to a target over a duration,
 * returning false from Update once elapsed time passes the duration.
 */
using UnityEngine;

public class CameraSizeToAnimation : ObjectAnimation<Transform> {
	private float targetSize;
	private float originalSize;
	private float elapsedTime;
	private float duration;
	
	public CameraSizeToAnimation(Transform transform, float duration, float targetSize) : base(transform) {
		this.duration = duration;
		this.targetSize = targetSize;
	}
	
	public override void Start() {
		if(obj == null) {
			return;
		}
		elapsedTime = 0;
		// Start must run before Update so the lerp begins from the current size.
		originalSize = obj.GetComponent<Camera>().orthographicSize;
	}
	
	public override bool Update() {
		if(obj == null) {
			return false;
		}
		
		elapsedTime += Time.deltaTime;
		obj.GetComponent<Camera>().orthographicSize = Mathf.Lerp(originalSize, targetSize, elapsedTime / duration);
		return (elapsedTime <= duration);
	}
}
