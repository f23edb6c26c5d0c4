/*
 * Fades a SpriteRenderer's alpha from its value at Start to a target opacity over a duration,
 * keeping its current red, green and blue.
 */
using UnityEngine;

public class FadeToAnimation : ObjectAnimation<Transform> {
	private float targetOpacity;
	private float originalOpacity;
	private float elapsedTime;
	private float duration;
	
	public FadeToAnimation(Transform transform, float duration, float targetOpacity) : base(transform) {
		this.duration = duration;
		this.targetOpacity = targetOpacity;
	}
	
	public override void Start() {
		// With no transform, Start leaves the fields unset and Update reports finished at once.
		if(obj == null) {
			return;
		}
		elapsedTime = 0;
		originalOpacity = obj.GetComponent<SpriteRenderer>().color.a;
	}
	
	public override bool Update() {
		if(obj == null) {
			return false;
		}
		
		elapsedTime += Time.deltaTime;
		Color originalColor = obj.GetComponent<SpriteRenderer>().color;
		obj.GetComponent<SpriteRenderer>().color = new Color(originalColor.r, originalColor.g, originalColor.b, Mathf.Lerp(originalOpacity, targetOpacity, elapsedTime / duration));
		return (elapsedTime <= duration);
	}
}
