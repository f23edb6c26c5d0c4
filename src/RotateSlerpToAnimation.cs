/*
 * Turns a transform from its rotation at Start to a target rotation with spherical interpolation
 * over a duration, returning false once elapsed time exceeds it.
 */
using UnityEngine;
using UnityEngine.UI;

public class RotateSlerpToAnimation : ObjectAnimation<Transform> {
	private Quaternion targetRotation;
	private Quaternion originalRotation;
	private float elapsedTime;
	private float duration;
	
	public RotateSlerpToAnimation(Transform transform, float duration, Quaternion targetRotation) : base(transform) {
		this.duration = duration;
		this.targetRotation = targetRotation;
	}
	
	public override void Start() {
		elapsedTime = 0;
		originalRotation = obj.rotation;
	}
	
	public override bool Update() {
		if(obj == null) {
			return false;
		}
		
		elapsedTime += Time.deltaTime;
		// Slerp clamps the fraction, so the overrun frame lands on the target rotation.
		obj.rotation = Quaternion.Slerp(originalRotation, targetRotation, elapsedTime / duration);
		return (elapsedTime <= duration);
	}
}
