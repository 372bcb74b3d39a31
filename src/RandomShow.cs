/*
 * Activates one randomly chosen child, using the caller's Random, and deactivates all the others.
 */
using UnityEngine;
using System;

public class RandomShow : MonoBehaviour {

	public void EnterAsInstance(System.Random random) {
		var index = random.Next(0, transform.childCount);
		for (int i = 0; i < transform.childCount; i++) {
			transform.GetChild(i).gameObject.SetActive(i == index);
		}
	}
}
