/*
 * Fades a UI Image's alpha from its value at Start to a target opacity over a duration.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasImageFadeToAnimation : ObjectAnimation<Transform> {
	private float targetOpacity;
	private float originalOpacity;
	private float elapsedTime;
	private float duration;
	
	public CanvasImageFadeToAnimation(Transform transform, float duration, float targetOpacity) : base(transform) {
		this.duration = duration;
		this.targetOpacity = targetOpacity;
	}
	
	public override void Start() {
		elapsedTime = 0;
		originalOpacity = obj.GetComponent<Image>().color.a;
	}
	
	public override bool Update() {
		if(obj == null) {
			return false;
		}
		
		elapsedTime += Time.deltaTime;
		// Reading the current color each frame keeps any red, green or blue changes made elsewhere
		// while only alpha is tweened.
		Color originalColor = obj.GetComponent<Image>().color;
		obj.GetComponent<Image>().color = new Color(originalColor.r, originalColor.g, originalColor.b, Mathf.Lerp(originalOpacity, targetOpacity, elapsedTime / duration));
		return (elapsedTime <= duration);
	}
}
