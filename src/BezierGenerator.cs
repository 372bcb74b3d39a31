/*
 * Builds a curved path. Generate chains randomly chosen template curves from Curves end to end
 * until the path spans Distance along x, while GenerateFromPoints places one control point at each
 * given position. Both hand the points to the CameraPathBezier on this object, then set the
 * texture tiling and mesh step count from the x span. Generate also sets the RunnerSection start
 * and end, and runs at most once per instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BezierGenerator:MonoBehaviour {
	public float Distance = 200f;
	public float TextureDistance = 50f;
	public GameObject Curves;
	public GameObject BaseCurve;

	bool generated;

	void Start () {
		
	}

	public void Generate() {

		if (generated) {
			return;
		}
		generated = true;

		var position = transform.position;
		var random = new System.Random ();
		var allControlPoints = new List<CameraPathBezierControlPoint> ();
		var first = true;

		// Each pass appends a whole template, so the final span can pass Distance.
		while (position.x - transform.position.x < Distance) {
			var childTransform = Curves.transform.GetChild (random.Next (0, Curves.transform.childCount));
			var controlPoints = childTransform.GetComponent<CameraPathBezier> ().controlPoints;
			var diff = Vector3.zero;
			for (var i = 0; i < controlPoints.Length; i++) {
				var original = controlPoints [i];
				var controlPoint = Instantiate (original);
				controlPoint.name = allControlPoints.Count.ToString ();
				controlPoint.transform.parent = transform;

				// Each template's first point is moved onto the current end, and the same offset
				// shifts the rest of its points. That first point is kept only for the first
				// template, since later ones would duplicate the previous end.
				if (i == 0) {
					if (first) {
						allControlPoints.Add (controlPoint);
					}
					diff = position - controlPoint.transform.position;
					controlPoint.transform.position = position;
				} else {
					allControlPoints.Add (controlPoint);
					controlPoint.transform.position += diff;
				}
				position = controlPoint.transform.position;
			}
			first = false;
		}
		GetComponent<CameraPathBezier> ().controlPoints = allControlPoints.ToArray();

		// The span is truncated to an int. For example, a span of 203.7 gives 203 steps and, with
		// TextureDistance at 50, a texture scale of 4.06.
		var steps = (int)(position.x - transform.position.x);

		GetComponent<Renderer> ().material.mainTextureScale = new Vector3 (steps / TextureDistance, 1);

		var bezierMesh = GetComponent<BezierMesh> ();
		if (bezierMesh) {
			bezierMesh.Steps = steps;
			bezierMesh.UpdateMesh();

		}

		var runnerSection = GetComponent<RunnerSection> ();
		if (runnerSection) {

			runnerSection.Start = allControlPoints [0].transform;
			runnerSection.End = allControlPoints [allControlPoints.Count - 1].transform;
		}
	}

	public void GenerateFromPoints (List<Vector3> points) {
		var allControlPoints = new List<CameraPathBezierControlPoint> ();
		var baseControlPoint = Curves.GetComponentInChildren<CameraPathBezierControlPoint> ();
		foreach (var point in points) {
			var controlPoint = Instantiate (baseControlPoint);
			controlPoint.transform.position = point;
			controlPoint.transform.parent = transform;
			allControlPoints.Add (controlPoint);
		}
		GetComponent<CameraPathBezier> ().controlPoints = allControlPoints.ToArray();

		// An empty list throws here, after the empty array has already been assigned.
		var steps = (int)(points [points.Count - 1].x - points [0].x);

		GetComponent<Renderer> ().material.mainTextureScale = new Vector3 (steps / TextureDistance, 1);

		var bezierMesh = GetComponent<BezierMesh> ();
		if (bezierMesh) {
			bezierMesh.Steps = steps;
			bezierMesh.UpdateMesh ();
		}
	}

}
