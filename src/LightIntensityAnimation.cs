/*
 * Tweens a Light's intensity linearly from its value at Start to a target over a duration.
 */
using UnityEngine;

public class LightIntensityAnimation : ObjectAnimation<Transform> {
	private float targetIntensity;
	private float originalIntensity;
	private float elapsedTime;
	private float duration;
	
	public LightIntensityAnimation(Transform transform, float duration, float targetIntensity) : base(transform) {
		this.duration = duration;
		this.targetIntensity = targetIntensity;
	}
	
	public override void Start() {
		elapsedTime = 0;
		originalIntensity = obj.GetComponent<Light>().intensity;
	}
	
	public override bool Update() {
		if(obj == null) {
			return false;
		}
		
		elapsedTime += Time.deltaTime;
		// Going from 1 to 3 over 2 seconds, at 0.5 s the fraction is 0.25 and intensity reads 1.5.
		obj.GetComponent<Light>().intensity = Mathf.Lerp(originalIntensity, targetIntensity, elapsedTime / duration);
		return (elapsedTime <= duration);
	}
}
