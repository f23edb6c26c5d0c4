using UnityEngine;

/// <summary>
/// Base of the scene controllers: turns the touches, or with no touch the left mouse button, into
/// TouchBegan, TouchMoved and TouchEnded; the mouse comes with a null touch.
/// </summary>
public class InputController : AnimatedBehaviour {

	protected virtual void TouchBegan(Touch? touch, Vector2 touchPoint) {
	}

	protected virtual void TouchMoved(Touch? touch, Vector2 touchPoint) {
	}

	protected virtual void TouchEnded(Touch? touch, Vector2 touchPoint) {
	}

	protected override void Update() {
		base.Update();
		if (Input.touchCount > 0) {
			for (int i = 0; i < Input.touchCount; ++i) {
				Touch touch = Input.GetTouch(i);
				switch (touch.phase) {
					case TouchPhase.Began:
						TouchBegan(touch, touch.position);
						break;
					case TouchPhase.Moved:
						TouchMoved(touch, touch.position);
						break;
					case TouchPhase.Ended:
						TouchEnded(touch, touch.position);
						break;
				}
			}
			return;
		}
		Vector2 mousePoint = Input.mousePosition;
		if (Input.GetMouseButtonDown(0)) {
			TouchBegan(null, mousePoint);
		} else if (Input.GetMouseButton(0)) {
			TouchMoved(null, mousePoint);
		} else if (Input.GetMouseButtonUp(0)) {
			TouchEnded(null, mousePoint);
		}
	}
}
