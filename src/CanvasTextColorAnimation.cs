/*
 * Blends a UI Text's full color, all four channels, from its value at Start to a target color over
 * a duration.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasTextColorAnimation : ObjectAnimation<Transform> {
	private Color targetColor;
	private Color originalColor;
	private float elapsedTime;
	private float duration;
	
	public CanvasTextColorAnimation(Transform transform, float duration, Color targetColor) : base(transform) {
		this.duration = duration;
		this.targetColor = targetColor;
	}
	
	public override void Start() {
		elapsedTime = 0;
		originalColor = obj.GetComponent<Text>().color;
	}
	
	public override bool Update() {
		if(obj == null) {
			return false;
		}
		
		elapsedTime += Time.deltaTime;
		// One shared fraction drives every channel; at half the duration, red going from 0 to 1
		// reads 0.5, and fractions past 1 clamp to the target.
		float lerp = elapsedTime / duration;
		obj.GetComponent<Text>().color = new Color(Mathf.Lerp(originalColor.r, targetColor.r, lerp),
												   Mathf.Lerp(originalColor.g, targetColor.g, lerp),
												   Mathf.Lerp(originalColor.b, targetColor.b, lerp),
												   Mathf.Lerp(originalColor.a, targetColor.a, lerp));
		return (elapsedTime <= duration);
	}
}
