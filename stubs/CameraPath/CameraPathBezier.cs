// Stand-in for the Camera Path plug-in's CameraPathBezier: a cubic Bezier path through its control points.
using UnityEngine;

public class CameraPathBezier : MonoBehaviour {
	public CameraPathBezierControlPoint[] controlPoints = new CameraPathBezierControlPoint[0];

	/// <summary>Samples of the arc-length table used by GetNormalisedT.</summary>
	public int storedArcLengthArraySize = 100;

	public int numberOfControlPoints { get { return controlPoints.Length; } }

	public int numberOfCurves { get { return Mathf.Max(0, controlPoints.Length - 1); } }

	public float storedTotalArcLength {
		get {
			float length = 0;
			Vector3 last = GetPathPosition(0);
			for (int i = 1; i <= storedArcLengthArraySize; i++) {
				Vector3 p = GetPathPosition((float)i / storedArcLengthArraySize);
				length += Vector3.Distance(last, p);
				last = p;
			}
			return length;
		}
	}

	/// <summary>World position at t (0..1, each curve an equal share of t).</summary>
	public Vector3 GetPathPosition(float t) {
		if (controlPoints.Length == 0) return transform.position;
		if (controlPoints.Length == 1) return controlPoints[0].transform.position;
		int curve;
		float u;
		Locate(t, out curve, out u);
		Vector3 p0 = Point(curve), p3 = Point(curve + 1);
		Vector3 p1 = p0 + Handle(curve), p2 = p3 - Handle(curve + 1);
		float v = 1 - u;
		return v * v * v * p0 + 3 * v * v * u * p1 + 3 * v * u * u * p2 + u * u * u * p3;
	}

	/// <summary>Rotation whose forward is the path's direction at t.</summary>
	public Quaternion GetPathRotation(float t) {
		Vector3 ahead = GetPathPosition(Mathf.Min(1, t + 0.001f)) - GetPathPosition(Mathf.Max(0, t - 0.001f));
		return ahead == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(ahead, Vector3.up);
	}

	/// <summary>t at which the given share (0..1) of the arc length is reached.</summary>
	public float GetNormalisedT(float percentage) {
		int n = storedArcLengthArraySize;
		float[] lengths = new float[n + 1];
		Vector3 last = GetPathPosition(0);
		for (int i = 1; i <= n; i++) {
			Vector3 p = GetPathPosition((float)i / n);
			lengths[i] = lengths[i - 1] + Vector3.Distance(last, p);
			last = p;
		}
		float target = Mathf.Clamp01(percentage) * lengths[n];
		for (int i = 1; i <= n; i++) {
			if (lengths[i] >= target) {
				float span = lengths[i] - lengths[i - 1];
				float k = span > 0 ? (target - lengths[i - 1]) / span : 0;
				return (i - 1 + k) / n;
			}
		}
		return 1;
	}

	/// <summary>t at which the path reaches world x (the path runs left to right).</summary>
	public float GetPointAtX(float x) {
		float low = 0, high = 1;
		for (int i = 0; i < 30; i++) {
			float mid = (low + high) / 2;
			if (GetPathPosition(mid).x < x) low = mid; else high = mid;
		}
		return (low + high) / 2;
	}

	void Locate(float t, out int curve, out float u) {
		float scaled = Mathf.Clamp01(t) * numberOfCurves;
		curve = Mathf.Min(Mathf.FloorToInt(scaled), numberOfCurves - 1);
		u = scaled - curve;
	}

	Vector3 Point(int i) {
		return controlPoints[i].transform.position;
	}

	/// <summary>Automatic handle: a third of the way towards the neighbours, along their chord.</summary>
	Vector3 Handle(int i) {
		Vector3 before = Point(Mathf.Max(0, i - 1)), after = Point(Mathf.Min(controlPoints.Length - 1, i + 1));
		return (after - before) / (i == 0 || i == controlPoints.Length - 1 ? 3f : 6f);
	}
}
