/*
 * Fades a UI Text's alpha from its Start value to a target opacity over a duration, keeping its
 * current red, green and blue.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasTextFadeToAnimation : ObjectAnimation<Transform> {
	private float targetOpacity;
	private float originalOpacity;
	private float elapsedTime;
	private float duration;
	
	public CanvasTextFadeToAnimation(Transform transform, float duration, float targetOpacity) : base(transform) {
		this.duration = duration;
		this.targetOpacity = targetOpacity;
	}
	
	public override void Start() {
		elapsedTime = 0;
		originalOpacity = obj.GetComponent<Text>().color.a;
	}
	
	public override bool Update() {
		if(obj == null) {
			return false;
		}
		
		elapsedTime += Time.deltaTime;
		Color originalColor = obj.GetComponent<Text>().color;
		obj.GetComponent<Text>().color = new Color(originalColor.r, originalColor.g, originalColor.b, Mathf.Lerp(originalOpacity, targetOpacity, elapsedTime / duration));
		// Returns true while elapsed time is at most the duration, so the frame that first exceeds
		// it still writes the clamped target alpha.
		return (elapsedTime <= duration);
	}
}
