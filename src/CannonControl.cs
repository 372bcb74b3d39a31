using System;
using UnityEngine;

/// <summary>
/// A cannon the player turns by holding and fires by releasing: its rotation runs only while held.
/// </summary>
public class CannonControl : BaseMonoBehaviour {

	public event Action StartRotating;

	Cannon cannon;
	bool holding;

	protected override void Awake() {
		base.Awake();
		Setup();
	}

	public override void Init() {
		base.Init();
		LocalTickerAdd(TickerPriority.BeforeCannon, Tick);
	}

	/// <summary>
	/// Stops the rotation at its first direction until the player holds.
	/// </summary>
	public void Setup() {
		cannon = GetComponent<Cannon>();
		holding = false;
		cannon.Rotation.StartMovingFromNow();
		cannon.Rotation.Move = false;
	}

	/// <summary>
	/// Gives the cannon back its free rotation.
	/// </summary>
	public void Disable() {
		enabled = false;
		holding = false;
		cannon.Rotation.Move = true;
	}

	void Tick() {
		if (!enabled) {
			return;
		}
		var bulletBoy = cannon.Cannoneer as BulletBoy;
		bool firing = bulletBoy != null && !cannon.OnEnterTrajectory && bulletBoy.Firing;
		if (firing && !holding) {
			holding = true;
			// Resumes the turn where it was left rather than at the first direction.
			float paused = GameTime.FixedTime - cannon.Rotation.StopTime;
			float startTime = cannon.Rotation.StartTime;
			cannon.Rotation.Move = true;
			cannon.Rotation.StartTime = startTime + paused;
			if (StartRotating != null) {
				StartRotating();
			}
		} else if (!firing && holding) {
			holding = false;
			cannon.Rotation.Move = false;
			if (bulletBoy != null) {
				cannon.Fire();
			}
		}
	}
}
