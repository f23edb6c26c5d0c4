/*
 * Tweens a transform's local scale per axis from its value at Start to target scales over a
 * duration, with constructors for a uniform value, three separate values or a vector.
 */
using UnityEngine;

public class ScaleAnimation : ObjectAnimation<Transform> {
	private float targetScaleX;
	private float targetScaleY;
	private float targetScaleZ;
	private Vector3 originalScale;
	private float elapsedTime;
	private float duration;
	
	/// <summary>
	/// A single value is used for all three axes, so 2 scales x, y and z to 2.
	/// </summary>
	public ScaleAnimation(Transform transform, float duration, float targetScale) : this(transform, duration, targetScale, targetScale, targetScale) {
	}
	
	public ScaleAnimation(Transform transform, float duration, float targetScaleX, float targetScaleY, float targetScaleZ) : base(transform) {
		this.duration = duration;
		this.targetScaleX = targetScaleX;
		this.targetScaleY = targetScaleY;
		this.targetScaleZ = targetScaleZ;
	}
	
	public ScaleAnimation(Transform transform, float duration, Vector3 targetScale) : base(transform) {
		this.duration = duration;
		this.targetScaleX = targetScale.x;
		this.targetScaleY = targetScale.y;
		this.targetScaleZ = targetScale.z;
	}
	
	public override void Start() {
		elapsedTime = 0;
		originalScale = obj.localScale;
	}
	
	public override bool Update() {
		if(obj == null) {
			return false;
		}
		
		elapsedTime += Time.deltaTime;
		// From scale (1,1,1) to (3,1,1) over 1 s, at 0.5 s x reads 2 while y and z stay 1.
		obj.localScale = new Vector3(Mathf.Lerp(originalScale.x, targetScaleX, elapsedTime / duration),
									 Mathf.Lerp(originalScale.y, targetScaleY, elapsedTime / duration),
									 Mathf.Lerp(originalScale.z, targetScaleZ, elapsedTime / duration));
		return (elapsedTime <= duration);
	}
}
