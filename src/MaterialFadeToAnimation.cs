/*
 * Fades the alpha of every material on a renderer toward a target opacity over a duration, keeping
 * each material's red, green and blue.
 */
using UnityEngine;

public class MaterialFadeToAnimation : ObjectAnimation<Transform> {
	private Material[] materials;
	private float targetOpacity;
	private float originalOpacity;
	private float elapsedTime;
	private float duration;
	
	public MaterialFadeToAnimation(Transform transform, float duration, float targetOpacity) : base(transform) {
		this.duration = duration;
		this.targetOpacity = targetOpacity;
	}
	
	public override void Start() {
		materials = obj.GetComponent<Renderer>().materials;
		elapsedTime = 0;
		// Only the first material's alpha is the starting point, so every material fades from that
		// one value.
		originalOpacity = materials[0].color.a;
	}
	
	public override bool Update() {
		if(obj == null) {
			return false;
		}
		
		elapsedTime += Time.deltaTime;
		foreach(Material material in materials) {
			material.color = new Color(material.color.r, material.color.g, material.color.b, Mathf.Lerp(originalOpacity, targetOpacity, elapsedTime / duration));
		}
		return (elapsedTime <= duration);
	}
}
