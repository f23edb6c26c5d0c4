/*
 * Base for scene controllers. On Awake it finds the scene's transition and audio objects by name
 * and switches localization to the device language when that language is supported. OnButtonClick
 * plays the click sound and then runs the action.
 */
using UnityEngine;

public class SceneController : InputController {

	protected delegate void OnButtonClickAction();

	protected SceneTransition sceneTransition;
	public SceneAudioSource audioSource;

	protected override void Awake() {
		base.Awake();	

		// find the scene transition
		GameObject sceneTransitionGameObject = GameObject.Find("SceneTransition");
		// If no such object exists the field stays unset; for audioSource, any inspector value is
		// kept.
		if (sceneTransitionGameObject != null) {
			sceneTransition = sceneTransitionGameObject.GetComponent<SceneTransition>();
		}

		// find the scene audio source
		GameObject audioSourceGameObject = GameObject.Find("AudioSource");
		if (audioSourceGameObject != null) {
			audioSource = audioSourceGameObject.GetComponent<SceneAudioSource>();
		}

		var deviceCulture = SmartLocalization.LanguageManager.Instance.GetDeviceCultureIfSupported();
		if (deviceCulture != null) {
			SmartLocalization.LanguageManager.Instance.ChangeLanguage(deviceCulture);
		}
	}

	protected void OnButtonClick(OnButtonClickAction onButtonClickAction) {
		audioSource.Play("ButtonClick");
		onButtonClickAction();
	}
}
