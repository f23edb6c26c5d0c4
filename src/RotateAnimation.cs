/*
 * Spins a transform about z by a target angle over a duration, then snaps z to the Start angle
 * plus that target.
 */
using UnityEngine;

public class RotateAnimation : ObjectAnimation<Transform> {
	private float targetAngle;
	private float originalAngle;
	private float elapsedTime;
	private float duration;
	
	public RotateAnimation(Transform transform, float duration, float targetAngle) : base(transform) {
		this.duration = duration;
		this.targetAngle = targetAngle;
	}
	
	public override void Start() {
		elapsedTime = 0;
		originalAngle = obj.eulerAngles.z;
	}
	
	public override bool Update() {
		if(obj == null) {
			return false;
		}
		
		elapsedTime += Time.deltaTime;
		obj.Rotate(Vector3.forward * targetAngle * Time.deltaTime / duration);
		if(elapsedTime > duration) {
			// Overshoot is wrapped: from 0 with target 90, ending at 95 gives 5, and rotating -5
			// leaves z at 90.
			obj.Rotate(Vector3.forward * (-Mathf.DeltaAngle(originalAngle + targetAngle, obj.eulerAngles.z)));
			return false;
		}
		return true;
	}
}
