/*
 * A variant of the straight cannon conveyor that measures the track by a bezier path's arc length
 * and places each cannon on that path, optionally running it end to start.
 */
using UnityEngine;

public class CannonCannonPath : CannonCannon {
    public CameraPathBezier Path;
    public bool Backward;

    protected override float GetLength() {
        return Path.storedTotalArcLength;
    }

    /// <summary>
    /// Splits normalised t into numberOfCurves equal segments and remaps within one through that
    /// control point's curve. For example, 4 curves and t_n 0.6 give segment 2, local 0.4 and the
    /// result Evaluate(0.4)/4 + 0.5.
    /// </summary>
    public float GetT(float t) {
        if (Path.numberOfControlPoints == 0) {
            return t;
        }

        float t_n = Path.GetNormalisedT(t);

        int count = Path.numberOfCurves;
        float ratio = 1.0f / count;

        int currentNumber = Mathf.FloorToInt(t_n / ratio);
        float current = Mathf.Clamp01((t_n - currentNumber * ratio) * count);

        if (Path.controlPoints[currentNumber]._curve != null) {
            return Path.controlPoints[currentNumber]._curve.Evaluate(current) / count + currentNumber * ratio;
        } else {
            return t;
        }
    }

    protected override void updateTransform(Transform transform, float newDistance) {
        // Distance becomes a fraction of arc length capped at 1, and world position is set rather
        // than local.
        float t = newDistance / Path.storedTotalArcLength;
        if (t > 1) {
            t = 1;
        }
        if (Backward) {
            t = 1 - t;
        }
        t = GetT(t);
        transform.position = Path.GetPathPosition(t);
    }
}
