/*
 * Fades the alpha of a camera's background color from its value at Start to a target opacity over
 * a duration, leaving red, green and blue untouched.
 */
using UnityEngine;

public class CameraBackgroundFadeToAnimation : ObjectAnimation<Transform> {
	private float targetOpacity;
	private float originalOpacity;
	private float elapsedTime;
	private float duration;
	
	public CameraBackgroundFadeToAnimation(Transform transform, float duration, float targetOpacity) : base(transform) {
		this.duration = duration;
		this.targetOpacity = targetOpacity;
	}
	
	public override void Start() {
		if(obj == null) {
			return;
		}
		elapsedTime = 0;
		originalOpacity = obj.GetComponent<Camera>().backgroundColor.a;
	}
	
	public override bool Update() {
		if(obj == null) {
			return false;
		}
		
		elapsedTime += Time.deltaTime;
		Color originalColor = obj.GetComponent<Camera>().backgroundColor;
		obj.GetComponent<Camera>().backgroundColor = new Color(originalColor.r, originalColor.g, originalColor.b, Mathf.Lerp(originalOpacity, targetOpacity, elapsedTime / duration));
		// Lerp clamps the fraction, so with duration 1 and 0.4-second frames the alpha reaches the
		// target at 1.2 s and this returns false.
		return (elapsedTime <= duration);
	}
}
