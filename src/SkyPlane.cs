/*
 * Scrolls the sky texture sideways with the main camera's x, wrapped into the range 0 to 1.
 */
using UnityEngine;

public class SkyPlane : MonoBehaviour {
	public GameObject mainCamera;
	public float StartOffset = 0;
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
		var offset = StartOffset + RotationSpeed * mainCamera.transform.position.x;
		// For example, StartOffset 0, speed 0.5 and x -3 give -1.5, which wraps to 0.5.
		while (offset <= 0) {
			offset += 1;
		}
		while (offset >= 1) {
			offset -= 1;
		}
		GetComponent<Renderer>().material.mainTextureOffset = Vector2.right * offset;
	}
}
