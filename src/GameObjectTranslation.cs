using System;
using UnityEngine;

/// <summary>
/// Back-and-forth local translation between From and To, as a function of game time; the
/// translational sibling of CannonRotation (same StartTime/StopTime/Move model).
/// </summary>
[Serializable]
public class GameObjectTranslation {
	public Vector3 From;
	public Vector3 To;

	/// <summary>
	/// Seconds for a whole cycle; the direction reverses every half of it. Zero or less means still.
	/// </summary>
	public float Period;

	/// <summary>
	/// (seconds) time at which the object is halfway, moving towards To.
	/// </summary>
	public float StartTime;

	/// <summary>
	/// (seconds) time at which the object stopped; it is held there while not moving.
	/// </summary>
	public float StopTime;

	/// <summary>
	/// Scales the displacement from From: 1 is full, 0 none (track cannons in their fade zones).
	/// </summary>
	[NonSerialized]
	public float Attenuation = 1;

	bool move = true;
	public bool Move {
		get { return move; }
		set {
			if (move && !value)
				StopTime = GameTime.FixedTime;
			if (!move && value)
				StartTime = GameTime.FixedTime;
			move = value;
		}
	}

	/// <summary>
	/// Local position at the given game time.
	/// </summary>
	public Vector3 AtTime(float time) {
		if (Period <= 0)
			return From;
		if (!Move)
			time = StopTime;
		float wave = 0.5f + 0.5f * Mathf.Sin(2 * Mathf.PI * (time - StartTime) / Period);
		return From + (To - From) * (wave * Attenuation);
	}
}
