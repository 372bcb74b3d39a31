/*
 * Turns the sky with the main camera and adds a yaw about world up of RotationSpeed degrees per
 * unit of camera x.
 */
using UnityEngine;

public class SkyCamera : MonoBehaviour {
	public GameObject mainCamera;
	public float RotationSpeed = 0.5f;
	
	void Start() {
		if (mainCamera == null && Camera.main != null) {
			mainCamera = Camera.main.gameObject;
		}
	}
	
	void Update () {
		if (mainCamera == null) {
			return;
		}
		transform.rotation = mainCamera.transform.rotation * Quaternion.AngleAxis(mainCamera.transform.position.x * RotationSpeed, Vector3.up);
	}
}
