/*
 * Runs the settings screen, where the player toggles sound effects and music, resets progress
 * behind a confirmation panel, plays a timed credits sequence, and goes back to the main scene.
 * Each public handler passes its work to OnButtonClick from SceneController. Volume changes go
 * into PlayerData and are saved at once. An overlay panel opens by turning on raycast blocking and
 * fading its canvas in. It closes by fading out and only then turning raycast blocking off, so a
 * closing panel still catches clicks until its fade ends.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class SettingsController : SceneController {

	public Transform fxVolumeButtonTransform;
	public Transform musicButtonTransform;
	public Transform resetGameButtonTransform;
	public Transform creditsButtonTransform;

	public Canvas resetGameCanvas;
	public Canvas creditsCanvas;
	public Text job;
	public Text author;



	public void OnFxVolumeButtonClick() {
		OnButtonClick(() => {
			// Flips between 0 and 1, so 1 becomes 0 and 0 becomes 1; the sprite shows "on" only
			// when the result is exactly 1.
			float fxVolume = 1f - PlayerData.SharedInstance.fxVolume;
			fxVolumeButtonTransform.GetComponent<Image>().sprite = 
				Resources.Load <Sprite> (fxVolume == 1f ? "FxVolumeButton" : "FxOffVolumeButton");

			audioSource.GetComponent<AudioSource>().volume = fxVolume;
			PlayerData.SharedInstance.fxVolume = fxVolume;
			PlayerData.SharedInstance.Save();
		});
	}

	public void OnMusicVolumeButtonClick() {
		OnButtonClick(() => {
			// True when music is off now, so it holds the new state: a stored 0 turns music on,
			// and any nonzero value turns it off.
			bool musicVolume = PlayerData.SharedInstance.musicVolume == 0f;
			musicButtonTransform.GetComponent<Image>().sprite = 
				Resources.Load <Sprite> (musicVolume ? "MusicVolumeButton" : "MusicOffVolumeButton");

			PlayerData.SharedInstance.musicVolume = musicVolume ? 1f : 0f;
			PlayerData.SharedInstance.Save();

			// Playback follows the state that was just saved.
			if(musicVolume) {
				MusicManager.SharedInstance.Play();
			}
			else {
				MusicManager.SharedInstance.Stop();
			}

		});
	}

	public void OnResetGameButtonClick() {
		OnButtonClick(() => {
			// Raycast blocking goes on before the fade so the panel takes input while it is still
			// appearing.
			resetGameCanvas.GetComponent<CanvasGroup>().blocksRaycasts = true;
			Run(new CanvasFadeToAnimation(resetGameCanvas.transform, 0.5f, 1f));
		});
	}

	public void OnResetGameYesButtonClick() {
		OnButtonClick(() => {
			// Progress is reset before the exit transition starts; the Main scene loads only when
			// that exit finishes.
			PlayerData.SharedInstance.Reset();
			sceneTransition.Exit(new BlockAnimation(delegate{
				SceneManager.LoadScene("Main");
			}));
		});
	}

	public void OnResetGameNoButtonClick() {
		OnButtonClick(() => {
			HideResetGameCanvas();
		});
	}

	public void OnCreditsButtonClick() {
		OnButtonClick(() => {
			// Job and Author are written to the two text fields as they stand, and the last
			// argument is how many seconds the pair stays visible between fading in and fading
			// out.
			Credit[] credits = new Credit[] {
				new Credit("Credits.GameBy", "Sam Carter", 1.5f),
				new Credit("Credits.MusicBy", "Lee Fisher", 2f),
				new Credit("Credits.Testers", "Pat Green\nKim Brooks\nDana Wells\nRobin Hale\nChris Lane", 3.5f),
				new Credit("Credits.LogoBy", "Jordan Reed", 2f),
				new Credit("Credits.PublishedBy", "Example Games", 2f),
			};

			creditsCanvas.GetComponent<CanvasGroup>().blocksRaycasts = true;
			// Both texts start blank and fully transparent, so a replay starts from an invisible
			// state whatever an earlier run left behind.
			job.text = string.Empty;
			job.color = new Color(job.color.r, job.color.g, job.color.b, 0f);
			author.text = string.Empty;
			author.color = new Color(author.color.r, author.color.g, author.color.b, 0f);

			// Stops animations on the credits canvas before a new sequence is built, so pressing
			// Credits again restarts it and does not stack a second copy.
			StopAnimations(creditsCanvas.transform);
			List<GenericAnimation> animations = new List<GenericAnimation>();
			animations.Add(new CanvasFadeToAnimation(creditsCanvas.transform, 0.5f, 1f));
			foreach(Credit credit in credits) {
				// The delegate captures this copy, so each block writes its own credit; older C#
				// compilers share one foreach variable across iterations.
				Credit tempCredit = credit;

				animations.Add(new BlockAnimation(delegate{
					job.text = tempCredit.Job;
					author.text = tempCredit.Author;
				}));
				animations.Add(new CanvasTextFadeToAnimation(job.transform, 0.5f, 1f));
				animations.Add(new CanvasTextFadeToAnimation(author.transform, 0.5f, 1f));
				animations.Add(new DelayAnimation(credit.Duration));
				animations.Add(new CanvasTextFadeToAnimation(job.transform, 0.5f, 0f));
				animations.Add(new CanvasTextFadeToAnimation(author.transform, 0.5f, 0f));
			}
			// After the last credit the panel closes by itself through the same path as the back
			// button.
			animations.Add(new BlockAnimation(delegate{
				HideCreditsCanvas();
			}));
			Run(new SequenceAnimation(animations.ToArray()));
		});
	}

	public void OnCreditsBackButtonClick() {
		OnButtonClick(() => {
			HideCreditsCanvas();
		});
	}

	public void OnBackButtonClick() {
		OnButtonClick(() => {
			sceneTransition.Exit(new BlockAnimation(delegate{
				SceneManager.LoadScene("Main");
			}));
		});
	}

	private void HideResetGameCanvas() {
		Run(new SequenceAnimation(
			new CanvasFadeToAnimation(resetGameCanvas.transform, 0.5f, 0f),
			new BlockAnimation(delegate{
				resetGameCanvas.GetComponent<CanvasGroup>().blocksRaycasts = false;
			})
		));
	}

	private void HideCreditsCanvas() {
		Run(new SequenceAnimation(
			new CanvasFadeToAnimation(creditsCanvas.transform, 0.5f, 0f),
			new BlockAnimation(delegate{
				creditsCanvas.GetComponent<CanvasGroup>().blocksRaycasts = false;
			})
		));
	}

	/// <summary>
	/// Chooses the "off" sprite only for an exact 0, while the toggles choose "on" only for an
	/// exact 1.
	/// </summary>
	void Start() {
		fxVolumeButtonTransform.GetComponent<Image>().sprite = Resources.Load <Sprite> 
			(PlayerData.SharedInstance.fxVolume == 0f ? "FxOffVolumeButton" : "FxVolumeButton");
		musicButtonTransform.GetComponent<Image>().sprite = Resources.Load <Sprite> 
			(PlayerData.SharedInstance.musicVolume == 0f ? "MusicOffVolumeButton" : "MusicVolumeButton");
	}
}
