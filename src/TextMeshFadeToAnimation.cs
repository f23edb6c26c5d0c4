/*
 * Fades a TextMesh's alpha from its Start value to a target opacity over a duration, keeping its
 * current red, green and blue.
 */
using UnityEngine;

public class TextMeshFadeToAnimation : ObjectAnimation<Transform> {
	private float targetOpacity;
	private float originalOpacity;
	private float elapsedTime;
	private float duration;
	
	public TextMeshFadeToAnimation(Transform transform, float duration, float targetOpacity) : base(transform) {
		this.duration = duration;
		this.targetOpacity = targetOpacity;
	}
	
	public override void Start() {
		// A destroyed or missing transform skips setup; Update then returns false on its first
		// call.
		if(obj == null) {
			return;
		}
		elapsedTime = 0;
		originalOpacity = obj.GetComponent<TextMesh>().color.a;
	}
	
	public override bool Update() {
		if(obj == null) {
			return false;
		}
		
		elapsedTime += Time.deltaTime;
		Color originalColor = obj.GetComponent<TextMesh>().color;
		obj.GetComponent<TextMesh>().color = new Color(originalColor.r, originalColor.g, originalColor.b, Mathf.Lerp(originalOpacity, targetOpacity, elapsedTime / duration));
		return (elapsedTime <= duration);
	}
}
