/*
 * Orbits a transform around a point and axis by a target angle over a duration, applying per-frame
 * increments and trimming the last so the total is exact.
 */
using UnityEngine;

public class RotateAroundAnimation : ObjectAnimation<Transform> {
	private Vector3 centerPoint;
	private Vector3 axis;
	private float totalAngle;
	private float targetAngle;
	private float elapsedTime;
	private float duration;
	
	public RotateAroundAnimation(Transform transform, float duration, Vector3 centerPoint, Vector3 axis, float targetAngle) : base(transform) {
		this.duration = duration;
		this.centerPoint = centerPoint;
		this.axis = axis;
		this.targetAngle = targetAngle;
	}
	
	public override void Start() {
		elapsedTime = 0;
		totalAngle = 0;
	}
	
	public override bool Update() {
		if(obj == null) {
			return false;
		}
		
		elapsedTime += Time.deltaTime;
		
		float incrementAngle = targetAngle * Time.deltaTime / duration;
		totalAngle += Mathf.Abs(incrementAngle);
		bool stillRunning;
		if(totalAngle > Mathf.Abs(targetAngle)) {
			// The last step is cut to what remains: target 90 over 1 s with 0.4 s frames gives 36,
			// 36, then 18 instead of 36.
			incrementAngle = Mathf.Sign(targetAngle) * (Mathf.Abs(targetAngle) - totalAngle + Mathf.Abs(incrementAngle));
			stillRunning = false;
		} else {
			stillRunning = true;
		}
		
		obj.RotateAround(centerPoint, axis, incrementAngle);
		return stillRunning;
	}
}
