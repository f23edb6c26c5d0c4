// Replacement of the SmartLocalization plug-in: texts by key from the text asset Localization/<code>,
// one "key=value" a line, with \n standing for a line break.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace SmartLocalization {
	public class SmartCultureInfo {
		public string languageCode;

		public SmartCultureInfo(string languageCode) {
			this.languageCode = languageCode;
		}
	}

	public class LanguageManager {
		public delegate void ChangeLanguageEventHandler(LanguageManager languageManager);

		private static LanguageManager instance;
		private Dictionary<string, string> texts = new Dictionary<string, string>();

		public event ChangeLanguageEventHandler OnChangeLanguage;

		/// <summary>English is loaded first.</summary>
		public static LanguageManager Instance {
			get {
				if (instance == null) {
					instance = new LanguageManager();
					instance.Load(new SmartCultureInfo("en"));
				}
				return instance;
			}
		}

		/// <summary>Null for an unknown key.</summary>
		public string GetTextValue(string key) => key != null && texts.TryGetValue(key, out string value) ? value : null;

		/// <summary>The machine's UI language, when its file ships.</summary>
		public SmartCultureInfo GetDeviceCultureIfSupported() {
			string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
			return Resources.Load<TextAsset>("Localization/" + code) != null ? new SmartCultureInfo(code) : null;
		}

		public void ChangeLanguage(SmartCultureInfo culture) {
			Load(culture);
			OnChangeLanguage?.Invoke(this);
		}

		private void Load(SmartCultureInfo culture) {
			TextAsset asset = Resources.Load<TextAsset>("Localization/" + culture.languageCode);
			texts = new Dictionary<string, string>();
			foreach (string line in asset.text.Split('\n')) {
				int separator = line.IndexOf('=');
				if (separator > 0) {
					texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).TrimEnd('\r').Replace("\\n", "\n");
				}
			}
		}
	}
}
