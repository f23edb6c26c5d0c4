/*
 * Fades a full-screen image out when a scene starts, and back in on Exit before running the given
 * action.
 */
using UnityEngine;
using UnityEngine.UI;

public class SceneTransition : AnimatedBehaviour {
	private bool exiting;

	void Start() {
		// prepare the alpha
		Color color = GetComponent<Image>().color;
		// A color built from three channels has alpha 1, so the screen starts fully covered.
		GetComponent<Image>().color = new Color(color.r, color.g, color.b);
		Run (new CanvasImageFadeToAnimation(this.transform, 0.75f, 0f));
	}

	public void Exit(BlockAnimation onFadeEnd) {
		if (exiting)
			return;
		// The flag turns later Exit calls into no-ops, so only the first action runs.
		exiting = true;

		StopAllAnimations();
		Run(new SequenceAnimation(new GenericAnimation[] {
			new CanvasImageFadeToAnimation(this.transform, 0.75f, 1f),
			onFadeEnd
		}));
	}
}
