using UnityEngine;

/// <summary>
/// Class added to the cannon "in_out" particle system to check if it's looking at the camera,
/// so it's disabled and saves performance. Mobile only.
/// </summary>
public class CannonSmoke : MonoBehaviour {
    private void Update() {
        var camera = Camera.main;
        if (camera == null)
            return;

        // Maps the emitter's forward axis into camera space, then shows the child only within 50°
        // of facing toward or away from the camera.
        var dir = transform.TransformDirection(Vector3.forward);
        dir = camera.transform.InverseTransformDirection(dir);

        var angle = Vector3.Angle(dir, Vector3.forward);
        var backAngle = Vector3.Angle(dir, Vector3.back);
        transform.GetChild(0).gameObject.SetActive(angle < 50 || backAngle < 50);
    }
}
