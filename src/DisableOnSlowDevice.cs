/*
 * Deactivates its game object at start when Performance reports a slow device.
 */
using UnityEngine;

public class DisableOnSlowDevice : MonoBehaviour {

	void Start () {
		if (Performance.IsSlowDevice){
			gameObject.SetActive(false);
		}
	}
}
