// Stand-in for TextMesh Pro's text components: they hold the text set on them (nothing is drawn).
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro {
	public class TMP_Text : MonoBehaviour {
		private string m_text = "";

		public string text {
			get { return m_text; }
			set { m_text = value; }
		}

		/// <summary>Writes format with {0} as the rounded number, or {0:n} with n decimals.</summary>
		public void SetText(string format, float arg0) {
			text = Regex.Replace(format, @"\{0(?::(\d+))?\}", m =>
				arg0.ToString("F" + (m.Groups[1].Success ? m.Groups[1].Value : "0"), CultureInfo.InvariantCulture));
		}
	}

	public class TextMeshPro : TMP_Text {
	}
}
