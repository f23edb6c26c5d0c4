/*
 * Morphs Camera.main's projection from a perspective matrix to an orthographic one by blending the
 * 16 matrix elements linearly each frame; the given transform is only checked for null.
 */
using UnityEngine;

public class CameraFadeToOrthographic : ObjectAnimation<Transform> {
	
	private Matrix4x4 targetMatrix;
	private Matrix4x4 originalMatrix;
	private float targetOrthographicSize;
	private float elapsedTime;
	private float duration;
	
	public CameraFadeToOrthographic(Transform transform, float duration, float targetOrthographicSize) : base(transform) {
		this.duration = duration;
		this.targetOrthographicSize = targetOrthographicSize;
	}
	
	public override void Start() {
		elapsedTime = 0;
		originalMatrix = Matrix4x4.Perspective(Camera.main.fieldOfView, Camera.main.aspect, Camera.main.nearClipPlane, Camera.main.farClipPlane);
		// Half height is the target size and half width is size times aspect, so size 5 at aspect
		// 2 spans x from -10 to 10 and y from -5 to 5.
		targetMatrix = Matrix4x4.Ortho((-targetOrthographicSize) * Camera.main.aspect, targetOrthographicSize * Camera.main.aspect, (-targetOrthographicSize), (targetOrthographicSize), Camera.main.nearClipPlane, Camera.main.farClipPlane);
	}
	
	private Matrix4x4 MatrixLerp(Matrix4x4 from, Matrix4x4 to, float time) {
		Matrix4x4 matrix = new Matrix4x4();
		for(int i = 0 ; i < 16 ; ++i) {
			matrix[i] = Mathf.Lerp(from[i], to[i], time);
		}
		return matrix;
	}
	
	public override bool Update() {
		if(obj == null) {
			return false;
		}
		
		elapsedTime += Time.deltaTime;
		
		Camera.main.projectionMatrix = MatrixLerp(originalMatrix, targetMatrix, elapsedTime / duration);
		return (elapsedTime <= duration);
	}
}
