/*
 * Sets its game object active at start from the Web flag alone.
 */
using UnityEngine;

public class PlatformEnable : MonoBehaviour {
	
	public bool Android = true;

	public bool iOS = true;

	public bool Web = true;

    public bool TV = true;

	void Start () {
		gameObject.SetActive(Web);
	}
}
