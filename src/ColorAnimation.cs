/*
 * Tweens a SpriteRenderer's color across all four channels from its value at Start to a target
 * color over a duration.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorAnimation : ObjectAnimation<Transform> {
	private Color targetColor;
	private Color originalColor;
	private float elapsedTime;
	private float duration;
	
	public ColorAnimation(Transform transform, float duration, Color targetColor) : base(transform) {
		this.duration = duration;
		this.targetColor = targetColor;
	}
	
	public override void Start() {
		elapsedTime = 0;
		originalColor = obj.GetComponent<SpriteRenderer>().color;
	}
	
	public override bool Update() {
		if(obj == null) {
			return false;
		}
		
		elapsedTime += Time.deltaTime;
		// Fraction of the duration elapsed; with duration 2 and 0.5 s elapsed it is 0.25, so each
		// channel moves a quarter of the way to the target.
		float lerp = elapsedTime / duration;
		obj.GetComponent<SpriteRenderer>().color = new Color(Mathf.Lerp(originalColor.r, targetColor.r, lerp),
															 Mathf.Lerp(originalColor.g, targetColor.g, lerp),
															 Mathf.Lerp(originalColor.b, targetColor.b, lerp),
															 Mathf.Lerp(originalColor.a, targetColor.a, lerp));
		return (elapsedTime <= duration);
	}
}
