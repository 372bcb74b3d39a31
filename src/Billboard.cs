/*
 * Turns this object to face the main camera each frame, when one exists.
 */
using UnityEngine;


public class Billboard:MonoBehaviour {

	private void Update () {
		if (Camera.main != null) {
			transform.LookAt (Camera.main.transform.position);
		}
	}
}
