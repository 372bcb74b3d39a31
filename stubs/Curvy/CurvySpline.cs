// Stand-in for Curvy's CurvySpline: a Catmull-Rom spline in local space through its child transforms, with distance and TF (0..1) lookups.
using System.Collections.Generic;
using UnityEngine;

namespace FluffyUnderware.Curvy {
	public class CurvySpline : MonoBehaviour {
		const int SamplesPerSegment = 20;
		List<float> distances;

		public float Length {
			get {
				if (distances == null) Refresh();
				return distances[distances.Count - 1];
			}
		}

		/// <summary>
		/// Both flags are ignored here: the whole distance table is dropped and rebuilt on next
		/// use.
		/// </summary>
		public void SetDirtyAll(bool dirtyCurve, bool dirtyOrientation) {
			distances = null;
		}

		/// <summary>Rebuilds the distance table from the control points.</summary>
		public void Refresh() {
			distances = new List<float> { 0 };
			int samples = Mathf.Max(1, Segments) * SamplesPerSegment;
			Vector3 last = Interpolate(0);
			for (int i = 1; i <= samples; i++) {
				Vector3 p = Interpolate((float)i / samples);
				distances.Add(distances[i - 1] + Vector3.Distance(last, p));
				last = p;
			}
		}

		public float DistanceToTF(float distance) {
			if (distances == null) Refresh();
			if (distance <= 0) return 0;
			for (int i = 1; i < distances.Count; i++) {
				if (distances[i] >= distance) {
					float span = distances[i] - distances[i - 1];
					float k = span > 0 ? (distance - distances[i - 1]) / span : 0;
					return (i - 1 + k) / (distances.Count - 1);
				}
			}
			return 1;
		}

		public Vector3 InterpolateByDistanceFast(float distance) {
			return Interpolate(DistanceToTF(distance));
		}

		public Vector3 GetTangentByDistance(float distance) {
			return GetTangent(DistanceToTF(distance));
		}

		/// <summary>Unit direction at tf, in local space.</summary>
		public Vector3 GetTangent(float tf) {
			Vector3 d = Interpolate(Mathf.Min(1, tf + 0.001f)) - Interpolate(Mathf.Max(0, tf - 0.001f));
			return d.normalized;
		}

		public Vector3 GetTangentFast(float tf) {
			return GetTangent(tf);
		}

		/// <summary>Up vector at tf, blended from the control points' own up axes.</summary>
		public Vector3 GetOrientationUpFast(float tf) {
			if (transform.childCount == 0) return Vector3.up;
			int segment;
			float u;
			Locate(tf, out segment, out u);
			Vector3 a = transform.GetChild(segment).localRotation * Vector3.up;
			Vector3 b = transform.GetChild(Mathf.Min(segment + 1, transform.childCount - 1)).localRotation * Vector3.up;
			return Vector3.Lerp(a, b, u).normalized;
		}

		/// <summary>Local position at tf (each segment an equal share).</summary>
		public Vector3 Interpolate(float tf) {
			// Always a Catmull-Rom through the children, unlike Curvy, where each spline chooses
			// its interpolation such as Bezier or linear and closed splines wrap; here the ends
			// repeat the first and last point.
			int n = transform.childCount;
			if (n == 0) return Vector3.zero;
			if (n == 1) return Point(0);
			int segment;
			float u;
			Locate(tf, out segment, out u);
			Vector3 p0 = Point(segment - 1), p1 = Point(segment), p2 = Point(segment + 1), p3 = Point(segment + 2);
			return 0.5f * (2 * p1 + (p2 - p0) * u + (2 * p0 - 5 * p1 + 4 * p2 - p3) * u * u + (3 * p1 - p0 - 3 * p2 + p3) * u * u * u);
		}

		int Segments { get { return transform.childCount - 1; } }

		void Locate(float tf, out int segment, out float u) {
			float scaled = Mathf.Clamp01(tf) * Mathf.Max(1, Segments);
			segment = Mathf.Min(Mathf.FloorToInt(scaled), Mathf.Max(0, Segments - 1));
			u = scaled - segment;
		}

		Vector3 Point(int i) {
			return transform.GetChild(Mathf.Clamp(i, 0, transform.childCount - 1)).localPosition;
		}
	}
}
