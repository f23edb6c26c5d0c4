/*
 * Moves a transform in world space from its position at Start to a target position over a
 * duration.
 */
using UnityEngine;
using UnityEngine.UI;

public class TranslateToAnimation : ObjectAnimation<Transform> {
	private Vector3 targetPosition;
	private Vector3 originalPosition;
	private float elapsedTime;
	private float duration;
	
	public TranslateToAnimation(Transform transform, float duration, Vector3 targetPosition) : base(transform) {
		this.duration = duration;
		this.targetPosition = targetPosition;
	}
	
	public override void Start() {
		elapsedTime = 0;
		originalPosition = obj.position;
	}
	
	public override bool Update() {
		if(obj == null) {
			return false;
		}
		
		elapsedTime += Time.deltaTime;
		obj.position = new Vector3(Mathf.Lerp(originalPosition.x, targetPosition.x, elapsedTime / duration),
								   Mathf.Lerp(originalPosition.y, targetPosition.y, elapsedTime / duration),
								   Mathf.Lerp(originalPosition.z, targetPosition.z, elapsedTime / duration));
		// Stops once elapsed time exceeds the duration; that frame's fraction is above 1 and
		// clamps, so the position sits at the target.
		return (elapsedTime <= duration);
	}
}
