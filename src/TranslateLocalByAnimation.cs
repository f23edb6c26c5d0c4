/*
 * Moves a transform by a fixed offset in its parent's space, relative to its local position at
 * Start, over a duration.
 */
using UnityEngine;

public class TranslateLocalByAnimation : ObjectAnimation<Transform> {
	private Vector3 difference;
	private Vector3 originalPosition;
	private float elapsedTime;
	private float duration;
	
	public TranslateLocalByAnimation(Transform transform, float duration, Vector3 difference) : base(transform) {
		this.duration = duration;
		this.difference = difference;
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
		// The end point is fixed at Start, so local moves made by other code are overwritten each
		// frame.
		obj.localPosition = new Vector3(Mathf.Lerp(originalPosition.x, originalPosition.x + difference.x, elapsedTime / duration),
								   		Mathf.Lerp(originalPosition.y, originalPosition.y + difference.y, elapsedTime / duration),
								   		Mathf.Lerp(originalPosition.z, originalPosition.z + difference.z, elapsedTime / duration));
		return (elapsedTime <= duration);
	}
}
