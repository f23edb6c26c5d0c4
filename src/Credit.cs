/*
 * Holds one credits entry: a job key, an author name and a duration.
 */
using SmartLocalization;
using UnityEngine;

public class Credit {

	private string job;
	private string author;
	private float duration;

	public Credit(string job, string author, float duration) {
		this.job = job;
		this.author = author;
		this.duration = duration;
	}

	public string Job {
		get {
			// The stored job is a localization key, translated on every read, so the text follows
			// the current language.
			return LanguageManager.Instance.GetTextValue(job);
		}
	}

	public string Author {
		get {
			return author;
		}
	}

	public float Duration {
		get {
			return duration;
		}
	}
}
