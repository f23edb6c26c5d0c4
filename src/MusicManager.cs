/*
 * Keeps one music player alive across scene loads. A later instance destroys itself unless it has
 * alwaysRestart set, in which case it replaces the old one.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour {

	private static MusicManager sharedInstance = null;
	public static MusicManager SharedInstance {
		get {
			return sharedInstance;
		}
	}

	private AudioSource audioSource;

	public bool alwaysRestart;

	void Awake() {
		if (alwaysRestart && sharedInstance != null) {
			Destroy(sharedInstance.gameObject);
			sharedInstance = null;
		}
		if (sharedInstance != null && sharedInstance != this) {
			Destroy(this.gameObject);
		}
		else {
			sharedInstance = this;
			audioSource = GetComponent<AudioSource>();
			DontDestroyOnLoad(this.gameObject);
			Play();
		}
	}

	public void Play() {
		// Plays only at a saved volume above zero and when nothing is already playing, so repeat
		// calls don't restart the track.
		if (PlayerData.SharedInstance.musicVolume > 0f && !audioSource.isPlaying) {
			audioSource.volume = PlayerData.SharedInstance.musicVolume;
			audioSource.Play();
		}
	}

	public void Stop() {
		audioSource.Stop();
	}
}
