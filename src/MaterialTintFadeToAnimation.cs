/*
 * Fades the alpha of the "_TintColor" shader property on a renderer's material from its Start
 * value to a target opacity over a duration.
 */
using UnityEngine;

public class MaterialTintFadeToAnimation : ObjectAnimation<Transform> {
	private Material material;
	private float targetOpacity;
	private float originalOpacity;
	private float elapsedTime;
	private float duration;
	
	public MaterialTintFadeToAnimation(Transform transform, float duration, float targetOpacity) : base(transform) {
		this.duration = duration;
		this.targetOpacity = targetOpacity;
	}
	
	public override void Start() {
		material = obj.GetComponent<Renderer>().material;
		elapsedTime = 0;
		originalOpacity = material.GetColor("_TintColor").a;
	}
	
	public override bool Update() {
		if(obj == null) {
			return false;
		}
		
		elapsedTime += Time.deltaTime;
		var color = material.GetColor("_TintColor");
		material.SetColor("_TintColor", new Color(color.r, color.g, color.b, Mathf.Lerp(originalOpacity, targetOpacity, elapsedTime / duration)));
		
		// Past the duration, the alpha is set to exactly the target before reporting finished;
		// red, green and blue keep the values read this frame.
		if(elapsedTime > duration) {
			material.SetColor("_TintColor", new Color(color.r, color.g, color.b, targetOpacity));
			return false;
		}
		
		return true;
	}
}
