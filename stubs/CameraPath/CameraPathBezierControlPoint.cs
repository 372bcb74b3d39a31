// Stand-in for the Camera Path plug-in's CameraPathBezierControlPoint: a point of the path (its transform) with the easing of the curve that starts there.
using UnityEngine;

public class CameraPathBezierControlPoint : MonoBehaviour {
	public AnimationCurve _curve;
}
