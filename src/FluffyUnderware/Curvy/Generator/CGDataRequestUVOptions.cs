/*
 * Request parameters for UV options; the plane variant carries a vertex array and bounds, and two
 * such requests count as equal only when they hold the very same array instance.
 */
using UnityEngine;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Utils;
using FluffyUnderware.Curvy.Generator.Modules;

namespace FluffyUnderware.Curvy.Generator {
	public class CGDataRequestUVOptions:CGDataRequestParameter {
	}

	public class CGDataRequestPlaneUVOptions : CGDataRequestUVOptions {
		public Vector3[] Vertices;
		public Bounds Bounds;

		public CGDataRequestPlaneUVOptions(ref Vector3[] vertices, Bounds bounds) {
			Vertices = vertices;
			Bounds = bounds;
		}

		public override bool Equals(object obj) {
			CGDataRequestPlaneUVOptions other = obj as CGDataRequestPlaneUVOptions;
			if (other == null)
				return false;
			// This compares array references, not elements, so two requests with equal vertex
			// values in separate arrays are unequal.
			return Vertices == other.Vertices;
		}

		public override int GetHashCode() {
			return new RefObject<Vector3[]>(Vertices).GetHashCode();
		}
	}
}
