/*
 * Takes over a Cannon's movement so that it can swing the cannon between facing the boss and
 * turning away from it. Each checkpoint reset reads the boss's CurrentDirection, snaps the cannon
 * to the away angle and restarts Main, which loops the two check coroutines. Escape stops them and
 * turns the cannon to 180 degrees.
 */
using System.Collections;
using UnityEngine;

public class BossCannon : BaseMonoBehaviour {

	GameObject boss;
	Boss bossComponent;

	Cannon cannon;

	float currentAngleAway;

	float direction = 1;

	float AngleToBoss = 90f;
	float AngleAwayFromBoss = 20;

	protected override void Start () {
		boss = GameObject.Find ("Boss");
		bossComponent = boss.GetComponent<Boss> ();
		cannon = GetComponent<Cannon> ();
		cannon.CustomMovement = true;
		base.Start ();
	}

	public override void CheckpointReset ()
	{
		updateDirection ();
		cannon.ActualTransform.localRotation = Util.AngleToQuaternion (currentAngleAway);
		cannon.LogicRotation = Util.AngleToQuaternion (currentAngleAway);
		base.CheckpointReset ();
		RunCoroutine (Main ());
	}

	void updateDirection () {
		direction = bossComponent.CurrentDirection;
		currentAngleAway = AngleAwayFromBoss;
		// With AngleAwayFromBoss at 20, a positive direction gives 160; otherwise the angle is 20.
		if (direction > 0) {
			currentAngleAway = 180 - AngleAwayFromBoss;
		}
	}

	float AngleFromBossAss () {
		// Gives the angle between the cannon's flattened offset from the boss and the boss's down
		// axis; 0 means directly below the boss along -up.
		var a = transform.position - boss.transform.position;
		a.z = 0;
		var b = -boss.transform.up;
		return Vector3.Angle (a, b);
	}

	IEnumerator checkLookingAtBoss () {
		return null;
	}

	IEnumerator checkNotLookingAtBoss () {
		while (true) {
			// The cannon turns away once it is more than 20 degrees off that axis or the boss is
			// closed.
			if (AngleFromBossAss () > 20 || !bossComponent.AssOpen) {
				yield return TickerWait.ForCoroutine (rotate (AngleToBoss, currentAngleAway));
				break;
			} else {
				yield return TickerWait.ForUpdate (TickerPriority.Cannon);
			}
		}
	}

	IEnumerator Main () {
		while (true) {
			yield return TickerWait.ForCoroutine (checkLookingAtBoss ());
			yield return TickerWait.ForCoroutine (checkNotLookingAtBoss ());
		}
	}

	IEnumerator rotate (float from, float to) {
		var StartTime = GameTime.FixedTime;
		var time = 0f;
		// The visible rotation tweens over TweenDuration, but LogicRotation is set to the end
		// angle at once, so aiming logic sees the target during the animation.
		while (time < CannonRotation.TweenDuration) {
			time = GameTime.FixedTime - StartTime;
			cannon.ActualTransform.localRotation = cannon.Rotation.ViewAtTimeFromTo (time, from, to);
			cannon.LogicRotation = Util.AngleToQuaternion (to);
			yield return TickerWait.ForUpdate(TickerPriority.Cannon);
		}
	}

	public void Escape () {
		StopCoroutines ();
		// The escape turn starts from the current Z Euler angle, so it has no jump.
		var angle = cannon.ActualTransform.eulerAngles.z;
		RunCoroutine (rotate (angle, 180));
	}
}
