using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the live cannons and relays the character's entering and firing of any cannon.
/// </summary>
public class CannonManager : SingletonMonoBehaviour<CannonManager> {

	public event Action<Cannon> OnCannonFired;
	public event Action<Cannon> OnCannonEnter;

	[HideInInspector]
	public List<Cannon> Cannons = new List<Cannon>();

	public void CannonFired(Cannon cannon) {
		if (OnCannonFired != null) {
			OnCannonFired(cannon);
		}
	}

	public void CannonEntered(Cannon cannon) {
		if (OnCannonEnter != null) {
			OnCannonEnter(cannon);
		}
	}

	public void ClearEvents() {
		OnCannonFired = null;
		OnCannonEnter = null;
	}
}
