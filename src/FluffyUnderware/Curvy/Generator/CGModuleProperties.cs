/*
 * Serializable layout and display values, defaulting to a minimum width of 250 and the generator's
 * default module color.
 */
using UnityEngine;
using System;

namespace FluffyUnderware.Curvy.Generator {
	[Serializable]
	public class CGModuleProperties {
		public Rect Dimensions;
		public float LabelWidth;
		public float MinWidth = 250;
		public Color BackgroundColor = CurvyGenerator.DefaultModuleColor;
		public string Version = "1.0";
	}
}
