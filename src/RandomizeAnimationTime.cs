/*
 * Each time the object starts or is enabled, sets every state of its Animation to one random
 * normalized time from 0 up to 0.5.
 */
using UnityEngine;
using System;

public class RandomizeAnimationTime : MonoBehaviour {
	static System.Random random = new System.Random();

	void Start () {
		Randomize();
	}

	void OnEnable() {
		Randomize();
	}

	void Randomize() {
		var time = (float)random.NextDouble() / 2;
		var anim = GetComponent<Animation>();
		foreach (AnimationState animState in anim) {
			animState.normalizedTime = time;
		}
	}
}
