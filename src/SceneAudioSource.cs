/*
 * Plays sound effects by clip name through one AudioSource, at the effects volume saved when Awake
 * runs.
 */
using UnityEngine;

public class SceneAudioSource : AnimatedBehaviour {
	private AudioSource audioSource;

	protected override void Awake() {
		base.Awake();
		audioSource = GetComponent<AudioSource>();
		audioSource.volume = PlayerData.SharedInstance.fxVolume;
	}

	public void Play(string audioClipName) {
		// One-shot clips can overlap and leave any looping clip in place.
		audioSource.PlayOneShot(AudioManager.SharedInstance.GetAudioClip(audioClipName));
	}

	public void PlayLoop(string audioClipName) {
		audioSource.loop = true;
		audioSource.clip = AudioManager.SharedInstance.GetAudioClip(audioClipName);
		audioSource.Play();
	}

	public void Stop() {
		// Clearing loop keeps a later Play of the same clip from repeating.
		if (audioSource.loop)
			audioSource.loop = false;
		audioSource.Stop();
	}
}
