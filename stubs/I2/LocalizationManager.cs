// Stand-in for I2 Localization: terms and their translations from Resources/I2Languages, and Localize.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace I2.Loc {
	/// <summary>
	/// Reads Resources/I2Languages: tab-separated, a header "Term, Name [code], ..." then one term a line
	/// ("\n" in a text is a line break). The chosen language is kept in PlayerPrefs "I2 Language".
	/// </summary>
	public static class LocalizationManager {
		private static List<string> names, codes;
		private static Dictionary<string, string[]> terms;
		private static int current;

		/// <summary>Raised when the language changes; Localize components refresh their text.</summary>
		internal static event System.Action OnLocalizeEvent;

		static LocalizationManager() {
			Engine.OnReset += () => { terms = null; OnLocalizeEvent = null; };
		}

		private static void Load() {
			if (terms != null) return;
			names = new List<string>();
			codes = new List<string>();
			terms = new Dictionary<string, string[]>();
			TextAsset asset = Resources.Load("I2Languages") as TextAsset;
			string[] lines = asset.text.Replace("\r", "").Split('\n');
			string[] header = lines[0].Split('\t');
			for (int i = 1; i < header.Length; i++) {
				int b = header[i].IndexOf(" [");
				names.Add(header[i].Substring(0, b));
				codes.Add(header[i].Substring(b + 2, header[i].Length - b - 3));
			}
			for (int l = 1; l < lines.Length; l++) {
				if (lines[l].Length == 0) continue;
				string[] cells = lines[l].Split('\t');
				string[] texts = new string[names.Count];
				for (int i = 0; i < texts.Length; i++) {
					texts[i] = i + 1 < cells.Length ? cells[i + 1].Replace("\\n", "\n") : "";
				}
				terms[cells[0]] = texts;
			}
			current = System.Math.Max(0, names.IndexOf(PlayerPrefs.GetString("I2 Language", names[0])));
		}

		public static string CurrentLanguage {
			get { Load(); return names[current]; }
			set {
				Load();
				int i = Find(value, true);
				if (i < 0 || i == current) return;
				current = i;
				PlayerPrefs.SetString("I2 Language", names[i]);
				if (OnLocalizeEvent != null) OnLocalizeEvent();
			}
		}

		public static string CurrentLanguageCode {
			get { Load(); return codes[current]; }
		}

		public static CultureInfo CurrentCulture {
			get { return CultureInfo.GetCultureInfo(CurrentLanguageCode); }
		}

		/// <summary>The term's text in the current language (English where it has none); null for an unknown term.</summary>
		public static string GetTermTranslation(string Term, bool FixForRTL = false) {
			Load();
			string[] texts;
			if (Term == null || !terms.TryGetValue(Term, out texts)) return null;
			return texts[current].Length > 0 ? texts[current] : texts[0];
		}

		/// <summary>True when the language is in the file; with AllowDiscartingRegion "Spanish (Mexico)" matches "Spanish".</summary>
		public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true) {
			Load();
			return Find(Language, AllowDiscartingRegion) >= 0;
		}

		private static int Find(string language, bool discardRegion) {
			int i = names.IndexOf(language);
			int p = language.IndexOf(" (");
			return i < 0 && discardRegion && p > 0 ? names.IndexOf(language.Substring(0, p)) : i;
		}
	}

	/// <summary>Shows its Term's translation in the TextMeshPro on its GameObject, and follows language changes.</summary>
	public class Localize : MonoBehaviour {
		public string Term;

		private void OnEnable() {
			LocalizationManager.OnLocalizeEvent += OnLocalize;
			OnLocalize();
		}

		private void Start() {
			OnLocalize();
		}

		private void OnDisable() {
			LocalizationManager.OnLocalizeEvent -= OnLocalize;
		}

		private void OnLocalize() {
			TMPro.TMP_Text label = GetComponent<TMPro.TMP_Text>();
			string text = LocalizationManager.GetTermTranslation(Term);
			if (label != null && text != null) label.text = text;
		}
	}
}
