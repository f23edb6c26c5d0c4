using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The big title over the board (level name, level done, game over) and the dark background that can
/// stay behind it.
/// </summary>
public class ImpactAnimation : AnimatedBehaviour {
	public Text titleText;
	public Image background;

	/// <summary>
	/// With fadeOut the title goes again after a moment; with showBackground the background fades in
	/// behind it and stays.
	/// </summary>
	public void RunTitleAnimation(string text, bool fadeOut, bool showBackground) {
		StopAnimations(titleText.transform);
		titleText.text = text;
		if (fadeOut) {
			Run(new SequenceAnimation(titleText.transform, new GenericAnimation[] {
				new CanvasTextFadeToAnimation(titleText.transform, 0.3f, 1f),
				new DelayAnimation(1.2f),
				new CanvasTextFadeToAnimation(titleText.transform, 0.3f, 0f)
			}));
		} else {
			Run(new CanvasTextFadeToAnimation(titleText.transform, 0.3f, 1f));
		}
		if (showBackground) {
			StopAnimations(background.transform);
			Run(new CanvasImageFadeToAnimation(background.transform, 0.3f, 0.7f));
		}
	}

	public void HideImmediately() {
		StopAllAnimations();
		titleText.color = new Color(titleText.color.r, titleText.color.g, titleText.color.b, 0f);
		background.color = new Color(background.color.r, background.color.g, background.color.b, 0f);
	}

	public void HideBackground() {
		StopAnimations(background.transform);
		Run(new CanvasImageFadeToAnimation(background.transform, 0.3f, 0f));
	}
}
