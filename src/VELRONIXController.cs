/*
 * Splash screen: caps the frame rate at 60, waits 1.5 s, plays a sound, waits 2.5 s, then fades to
 * the main scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class VELRONIXController : SceneController {

	void Start() {
		Application.targetFrameRate = 60;

		Run(new SequenceAnimation(new GenericAnimation[] {
			new DelayAnimation(1.5f),
			new BlockAnimation(() => {
				audioSource.Play("QuavaTo");
			}),
			new DelayAnimation(2.5f),
			new BlockAnimation(delegate {
				sceneTransition.Exit(new BlockAnimation(() => SceneManager.LoadScene("Main")));
			})
		}));
	}
}
