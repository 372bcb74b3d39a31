using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Estimates the speed of a drag from its recent points, for the fling after release.
/// </summary>
public class VelocityTracker {
	/// <summary>
	/// Only the points of the last tenth of a second before the latest one count.
	/// </summary>
	const float Horizon = 0.1f;

	List<Vector3> positions = new List<Vector3>();
	List<float> times = new List<float>();

	public void Reset() {
		positions.Clear();
		times.Clear();
	}

	public void AddPoint(Vector3 position, float time) {
		positions.Add(position);
		times.Add(time);
	}

	/// <summary>
	/// Position units per second times units; zero with fewer than two points in the horizon.
	/// </summary>
	public Vector3 ComputeCurrentVelocity(int units = 1) {
		var last = times.Count - 1;
		var first = last;
		while (first > 0 && times[last] - times[first - 1] <= Horizon) {
			first--;
		}
		if (first < 0 || times[last] <= times[first]) {
			return Vector3.zero;
		}
		return (positions[last] - positions[first]) / (times[last] - times[first]) * units;
	}
}
