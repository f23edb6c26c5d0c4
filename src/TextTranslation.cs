/*
 * Writes the LanguageManager value for translationKey into the Text component on the same object
 * when the object wakes and again on every language change. If the object has no Text component,
 * nothing is written.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class TextTranslation : MonoBehaviour {

	public string translationKey;

	void Awake() {
		SetTranslation();
		// Subscribed for the object's lifetime; OnDestroy removes it.
		LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
	}

	void OnDestroy() {
		LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
	}

	private void SetTranslation() {
		string text = LanguageManager.Instance.GetTextValue(translationKey);
		Text instanceText = transform.GetComponent<Text>();
		if(instanceText != null) {
			instanceText.text = text;
		}
	}

	void OnChangeLanguage(LanguageManager languageManager) {
		SetTranslation();
	}
}
