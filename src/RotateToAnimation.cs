/*
 * Tweens a transform's Euler angles per axis from their values at Start to target angles over a
 * duration.
 */
using UnityEngine;
using UnityEngine.UI;

public class RotateToAnimation : ObjectAnimation<Transform> {
	private Vector3 targetRotation;
	private Vector3 originalRotation;
	private float elapsedTime;
	private float duration;
	
	public RotateToAnimation(Transform transform, float duration, Vector3 targetRotation) : base(transform) {
		this.duration = duration;
		this.targetRotation = targetRotation;
	}
	
	public override void Start() {
		elapsedTime = 0;
		originalRotation = obj.rotation.eulerAngles;
	}
	
	public override bool Update() {
		if(obj == null) {
			return false;
		}
		
		elapsedTime += Time.deltaTime;
		// Angles are lerped as plain numbers without wrapping, so going from 350 to 10 sweeps 340
		// degrees down through 180.
		obj.eulerAngles = new Vector3(Mathf.Lerp(originalRotation.x, targetRotation.x, elapsedTime / duration),
									  Mathf.Lerp(originalRotation.y, targetRotation.y, elapsedTime / duration),
									  Mathf.Lerp(originalRotation.z, targetRotation.z, elapsedTime / duration));
		return (elapsedTime <= duration);
	}
}
