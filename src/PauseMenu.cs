using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pause overlay of the game scene: fades its CanvasGroup in and out, and its Play and Back buttons
/// go to the level controller.
/// </summary>
public class PauseMenu : AnimatedBehaviour {
	private LevelController levelController;

	public void Init(LevelController levelController) {
		this.levelController = levelController;
	}

	public void Show() {
		GetComponent<CanvasGroup>().blocksRaycasts = true;
		StopAllAnimations();
		Run(new CanvasFadeToAnimation(transform, 0.3f, 1f));
	}

	/// <summary>
	/// onHidden, when given, runs once the menu has faded out.
	/// </summary>
	public void Hide(BlockAnimation onHidden) {
		GetComponent<CanvasGroup>().blocksRaycasts = false;
		StopAllAnimations();
		List<GenericAnimation> animations = new List<GenericAnimation>();
		animations.Add(new CanvasFadeToAnimation(transform, 0.3f, 0f));
		if (onHidden != null) {
			animations.Add(onHidden);
		}
		Run(new SequenceAnimation(transform, animations.ToArray()));
	}

	public void OnPlayButtonClick() {
		levelController.OnPlayButtonClick();
	}

	public void OnBackButtonClick() {
		levelController.OnBackButtonClick();
	}
}
