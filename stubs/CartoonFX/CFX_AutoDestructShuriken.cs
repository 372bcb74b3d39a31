// Stand-in for Cartoon FX's CFX_AutoDestructShuriken: once its effect has played (one second here), destroys or only deactivates its object.
using System.Collections;
using UnityEngine;

public class CFX_AutoDestructShuriken : MonoBehaviour {
	public bool OnlyDeactivate;

	void OnEnable() {
		StartCoroutine(CheckIfAlive());
	}

	IEnumerator CheckIfAlive() {
		yield return new WaitForSeconds(1);
		if (OnlyDeactivate) gameObject.SetActive(false); else Destroy(gameObject);
	}
}
