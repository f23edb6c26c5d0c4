/*
 * Moves a transform in world space by a fixed offset from its position at Start over a duration.
 */
using UnityEngine;

public class TranslateByAnimation : ObjectAnimation<Transform> {
	private Vector3 difference;
	private Vector3 originalPosition;
	private float elapsedTime;
	private float duration;
	
	public TranslateByAnimation(Transform transform, float duration, Vector3 difference) : base(transform) {
		this.duration = duration;
		this.difference = difference;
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
		// Each axis goes from start to start plus offset: from x 2 with offset 4 over 2 s, x reads
		// 3 at 0.5 s.
		obj.position = new Vector3(Mathf.Lerp(originalPosition.x, originalPosition.x + difference.x, elapsedTime / duration),
								   Mathf.Lerp(originalPosition.y, originalPosition.y + difference.y, elapsedTime / duration),
								   Mathf.Lerp(originalPosition.z, originalPosition.z + difference.z, elapsedTime / duration));
		return (elapsedTime <= duration);
	}
}
