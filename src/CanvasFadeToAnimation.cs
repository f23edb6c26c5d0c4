/*
 * Fades a CanvasGroup's alpha, which applies to all UI under that group, from its Start value to a
 * target opacity over a duration.
 */
using UnityEngine;

public class CanvasFadeToAnimation : ObjectAnimation<Transform> {
	private float targetOpacity;
	private float originalOpacity;
	private float elapsedTime;
	private float duration;
	
	public CanvasFadeToAnimation(Transform transform, float duration, float targetOpacity) : base(transform) {
		this.duration = duration;
		this.targetOpacity = targetOpacity;
	}
	
	public override void Start() {
		elapsedTime = 0;
		originalOpacity = obj.GetComponent<CanvasGroup>().alpha;
	}
	
	public override bool Update() {
		if(obj == null) {
			return false;
		}
		
		elapsedTime += Time.deltaTime;
		// The fraction passes 1 on the last frame; Lerp clamps it so the alpha lands on the
		// target.
		obj.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(originalOpacity, targetOpacity, elapsedTime / duration);
		return (elapsedTime <= duration);
	}
}
