/*
 * Moves a transform's local position from its value at Start to a fixed target in parent space
 * over a duration.
 */
using UnityEngine;
using UnityEngine.UI;

public class TranslateLocalToAnimation : ObjectAnimation<Transform> {
	private Vector3 targetPosition;
	private Vector3 originalPosition;
	private float elapsedTime;
	private float duration;
	
	public TranslateLocalToAnimation(Transform transform, float duration, Vector3 targetPosition) : base(transform) {
		this.duration = duration;
		this.targetPosition = targetPosition;
	}
	
	public override void Start() {
		elapsedTime = 0;
		originalPosition = obj.localPosition;
	}
	
	public override bool Update() {
		if(obj == null) {
			return false;
		}
		
		elapsedTime += Time.deltaTime;
		// Each frame overwrites the full local position, so the path is a straight line from start
		// to target and ends exactly on it.
		obj.localPosition = new Vector3(Mathf.Lerp(originalPosition.x, targetPosition.x, elapsedTime / duration),
									    Mathf.Lerp(originalPosition.y, targetPosition.y, elapsedTime / duration),
									    Mathf.Lerp(originalPosition.z, targetPosition.z, elapsedTime / duration));
		return (elapsedTime <= duration);
	}
}
