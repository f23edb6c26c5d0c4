/*
 * Lazily creates one shared instance that, on first access, loads each clip named in a text
 * resource into a static name-to-clip map for later lookup by name.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager {
	
	private static AudioManager sharedInstance;
	
	public static AudioManager SharedInstance {
		get {
			if(sharedInstance == null) {
				sharedInstance = new AudioManager();
				sharedInstance.Init();
			}
			return sharedInstance;
		}
	}

	private static Dictionary<string, AudioClip> audioClips = null;

	public void Init() {
		TextAsset text = Resources.Load<TextAsset>("AudioClipNames");
		// Splitting on both \n and \r and dropping empty entries accepts LF or CRLF line endings
		// and skips blank lines.
		string[] clipNames = text.text.Split(new char[]{'\n', '\r'}, System.StringSplitOptions.RemoveEmptyEntries);
		audioClips = new Dictionary<string, AudioClip>();
		foreach(string clipName in clipNames) {
			audioClips[clipName] = Resources.Load<AudioClip>(clipName);
		}
	}
	
	public AudioClip GetAudioClip(string audioClipName) {
		return audioClips[audioClipName];
	}
}
