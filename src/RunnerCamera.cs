/*
 * Chooses, on each tick, the point that FocusCamera aims at during a run. It follows BulletBoy
 * with a lead from the left screen edge and clears the custom target when BulletBoy has a
 * CameraTarget of his own. It holds the last point it set once he is below the sections, the level
 * has ended, or dying has lasted longer than FollowAfterDeathTime.
 */
using UnityEngine;

public class RunnerCamera : SingletonMonoBehaviour<RunnerCamera> {
	public float EdgeDistance = 5;
	public float FollowAfterDeathTime = 0.6f;

	/// <summary>
	/// Fixed time when dying was first seen. Zero means he is not dying, and both resets set it
	/// back to zero.
	/// </summary>
	float dieTime;
	FocusCamera focusCamera;
	Vector3 lastTargetNotFalling;

	public override void Init() {
		base.Init();
		focusCamera = SingletonMonoBehaviour<FocusCamera>.Instance;
		LocalTickerAdd(TickerPriority.AfterBulletBoy, Tick);
	}

	public override void CheckpointReset() {
		base.CheckpointReset();
		dieTime = 0;
	}

	public override void ReviveReset() {
		base.ReviveReset();
		dieTime = 0;
	}

	void Tick() {
		if (BulletBoy.State == CannoneerState.Dying && dieTime == 0) {
			dieTime = GameTime.FixedTime;
		}

		if (BulletBoy.CameraTarget != null) {
			focusCamera.CustomTarget = null;
			return;
		}

		// For example, if dying starts at 10.0 and FollowAfterDeathTime is 0.6, the camera holds
		// still from just after 10.6.
		if (Runner.Instance.IsBelowSections(BulletBoy) ||
			Runner.Instance.LevelEnded ||
			(dieTime != 0 && GameTime.FixedTime - dieTime > FollowAfterDeathTime)) {
			focusCamera.CustomTarget = lastTargetNotFalling;
			return;
		}

		if (BulletBoy.State == CannoneerState.Flying || BulletBoy.State == CannoneerState.Dying) {
			focusCamera.CustomTarget = null;
			// While he is flying, the point to hold later is found by moving focusCamera.target by
			// DefaultZ along the camera's local back axis.
			lastTargetNotFalling = focusCamera.target - focusCamera.DefaultZ * (focusCamera.transform.localRotation * Vector3.back);
		} else {
			var screenLeft = focusCamera.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0, 0, focusCamera.DefaultZ)).x;
			var distanceToBorder = Mathf.Abs(screenLeft - focusCamera.transform.position.x);
			var target = BulletBoy.transform.position;
			// With 12 units from the camera to the left edge and EdgeDistance 5, the target moves
			// 7 units ahead of him.
			target.x += distanceToBorder - EdgeDistance;

			var path = Runner.Instance.CurrentScene.Path;
			if (path != null && BulletBoy.Wind != null && !Runner.Instance.IsEndCannonFired) {
				target.x += 2;
				var point = path.GetPathPosition(path.GetPointAtX(target.x + 1));
				target.y = point.y;
			}

			if (Runner.Instance.Wall != null) {
				// The left edge never falls more than 3 units behind the wall.
				var minimum = Runner.Instance.Wall.transform.position.x + distanceToBorder - 3;
				if (target.x < minimum)
					target.x = minimum;
			}

			if (target.z > 1)
				target.z = 0;

			focusCamera.CustomTarget = lastTargetNotFalling = target;
		}
	}
}
