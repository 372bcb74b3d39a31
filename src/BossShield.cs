/*
 * Stores an Index for a boss shield and adds nothing to the base start.
 */
using System;
using UnityEngine;

public class BossShield : BaseMonoBehaviour {
	
	public int Index;

	protected override void Start () {
		base.Start ();
	}
}
