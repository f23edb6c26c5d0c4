/*
 * Hands out numbered sound names in random order and repeats none until every name has been used,
 * then refills the pool. Init must run first. For example, Init("Hit", 1, 3) gives Hit1, Hit2 and
 * Hit3 in some order, then starts a new round.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundRandomizer {

	private string[] allSounds;
	private List<string> unusedSounds;
	
	
	public void Init(string soundName, int startIndex, int endIndex) {		
		allSounds = new string[endIndex - startIndex + 1];
		for(int i = startIndex; i <= endIndex; ++i) {
			allSounds[i-startIndex] = soundName+i;
		}
		
		unusedSounds = new List<string>();
		unusedSounds.AddRange(allSounds);
	}
	
	public string GetNextSoundName() {
		if(unusedSounds.Count == 0) {
			unusedSounds.AddRange(allSounds);
		}

        int soundIndex = Random.Range(0, unusedSounds.Count);
        string soundFile = unusedSounds[soundIndex];
		unusedSounds.RemoveAt(soundIndex);

		return soundFile;
	}
}
