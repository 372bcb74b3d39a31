/*
 * Drives the main follow camera and its optional horizontal mirroring. Each camera tick, in play
 * mode only, picks a target point and pulls it back DefaultZ along the camera's back axis. It
 * smooths that point briefly, adds a sine wobble, smooths the camera position toward it with
 * SmoothTime and adds Offset. Move, Reset and JumpTo set the position, last target and target
 * together so that the smoothing sees no jump.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class FocusCamera : SingletonMonoBehaviour<FocusCamera> {
	public float DefaultZ = 25;
	public float SmoothTime = 0.37f;
	public float LookAhead = 0.5f;
	public CameraWobble Wobble = new CameraWobble();
	public float WobbleStartTime;
	public bool InvertX;
	[HideInInspector]
	public Vector3 Offset;
	public Vector3? CustomTarget;
	public Transform SpiralCenter;

	//---------------
	Vector3 position;
	Vector3 lastTarget;
	public Vector3 velocity = Vector3.zero;
	public Vector3 targetVelocity = Vector3.zero;
	public Vector3 target;

	/// <summary>
	/// Set at start and by Reset. That tick snaps position and lastTarget to the target with zero
	/// smooth time.
	/// </summary>
	bool first = true;

	public override void Init() {
		// Ensure sorting mode is set for floatingText stuff
		if (GetComponent<Camera>().transparencySortMode != TransparencySortMode.Orthographic) {
			GetComponent<Camera>().transparencySortMode = TransparencySortMode.Orthographic;
		}

		base.Init();
		if (Application.isPlaying) {
			SceneTicker.Add(TickerPriority.Camera, Tick);
		}
	}

	public override void CheckpointReset() {
		if (transform.localRotation != Quaternion.identity) {
			transform.localRotation = Quaternion.identity;
		}
	}
	
	/// <summary>
	/// Scaling x by -1 mirrors the image, which reverses triangle winding, so culling is inverted
	/// to keep front faces drawn.
	/// </summary>
	void OnPreCull() {
		if (!InvertX) return;
		var matrix = GetComponent<Camera>().projectionMatrix;
		matrix *= Matrix4x4.Scale(new Vector3(-1, 1, 1));
		GetComponent<Camera>().projectionMatrix = matrix;
		GL.invertCulling = true;
	}
	
	void OnPostRender() {
		if (!InvertX) return;
		// Applying the same scale again cancels the mirror before the next frame.
		var matrix = GetComponent<Camera>().projectionMatrix;
		matrix *= Matrix4x4.Scale(new Vector3(-1, 1, 1));
		GetComponent<Camera>().projectionMatrix = matrix;
		GL.invertCulling = false;
	}

	void Tick() {
		var smoothTime = SmoothTime;
		float lookAhead = 0.05f;

		// Camera target bounds win unless BulletBoy is dying. Otherwise the order is the custom
		// target, the predicted trajectory point, the current cannon, then BulletBoy himself.
		if (BulletBoy.CameraTarget != null && BulletBoy.State != CannoneerState.Dying) {
			target = PositionCameraWithBounds(BulletBoy.CameraTarget.bounds);
		} else {
			if (CustomTarget != null) {
				target = CustomTarget.Value;
			} else if (BulletBoy.State == CannoneerState.Flying || BulletBoy.State == CannoneerState.Falling) {
				// Looks half as far ahead along the trajectory while diving.
				var lookAheadTime = (SingletonMonoBehaviour<PowerUpManager>.HasInstance() && SingletonMonoBehaviour<PowerUpManager>.Instance.Dive.Diving) ? LookAhead/2 : LookAhead;
				target = BulletBoy.trajectory.PositionAtTime(GameTime.FixedTime + lookAheadTime);
			} else if (BulletBoy.CurrentCannon != null) {
				target = BulletBoy.CurrentCannon.ActualTransform.position;
			} else {
				target = BulletBoy.transform.position;
			}

			// Aim towards the center of the spiral
			if (SpiralCenter) {
				var spiralCenter = SpiralCenter.position;
				spiralCenter.y = target.y;

				// Horizontal direction from the spiral center, since its y matches the target; the
				// target is pushed DefaultZ outward along it.
				var targetDir = (target - spiralCenter);
				targetDir = targetDir.normalized;

				var aimDir = (targetDir*DefaultZ);

				target = target + aimDir;
				transform.LookAt(BulletBoy.transform);
			}
			
			target = target + DefaultZ*(transform.localRotation * Vector3.back);
			
			var currSpeed = BulletBoy.trajectory.speed.magnitude;
			var fullMinSpeed = 30;
			var fullMaxSpeed = 60;
			var minSpeed = 0.2f;
			var percentToMax = (currSpeed-fullMinSpeed) / (fullMaxSpeed-fullMinSpeed);
			if (percentToMax < 0) percentToMax = 0;
			if (percentToMax > 1) percentToMax = 1;
			lookAhead = Mathf.Lerp(lookAhead, minSpeed, percentToMax);
		}

		if (first) {
			smoothTime = 0;
			first = false;
			position = lastTarget = target;
		}

		// A short first smoothing pass, kept in lastTarget; the wobble added after it is never fed
		// back.
		target = Vector3.SmoothDamp(lastTarget, target, ref targetVelocity, 0.03f);
		lastTarget = target;

		var wobbleTime = Time.time - WobbleStartTime;
		// Sin(t / Period) repeats every 2π times Period seconds, about 31 seconds for PeriodX 5.
		target += new Vector3(Mathf.Sin(wobbleTime/Wobble.PeriodX) * Wobble.DeltaX, Mathf.Sin(wobbleTime/Wobble.PeriodY) * Wobble.DeltaY, 0);

		position = Vector3.SmoothDamp(position, target, ref velocity, smoothTime);
		transform.position = position + Offset;
	}

	public Vector3 PositionCameraWithBounds(Bounds bounds) {
		Vector3 topRight = bounds.center + bounds.extents;
		Vector3 bottomLeft = bounds.center - bounds.extents;
		Vector3 center = bounds.center;
		topRight.z = bottomLeft.z = center.z;
		return PositionCameraWithPoints(bounds.center, topRight, bottomLeft);
	}

	public void Reset() {
		CustomTarget = default(Vector3?);
		first = true;
		transform.position = position = lastTarget = target = Vector3.zero;
	}
	
	public void Move(Vector3 delta) {
		transform.position += delta;
		target += delta;
		lastTarget += delta;
		position += delta;
	}
	
	/// <summary>
	/// Binary search for the nearest distance between 1 and 50 along the back axis that keeps every
	/// point inside the viewport. Seven halvings leave a gap of about 0.38 units. max is the last
	/// distance that fitted, or 50 if none did. The camera is moved for each test and put back at
	/// the end.
	/// </summary>
	Vector3 PositionCameraWithPoints(Vector3 center, params Vector3[] points) {
		float min = 1;
		float max = 50;
		var old = transform.position;
		Vector3 dir = transform.localRotation * Vector3.back;
		for (int i = 0; i < 7; ++i) {
			float mid = (max + min) / 2;
			transform.position = center + dir * mid;
			bool fail = false;
			foreach (var point in points) {
				var pos = GetComponent<Camera>().WorldToViewportPoint(point);
				if (pos.x < 0 || pos.x > 1 || pos.y < 0 || pos.y > 1) {
					fail = true;
					break;
				}
			}
			if (fail) {
				min = mid;
			} else {
				max = mid;
			}
		}
		var result = center + dir * max;
		transform.position = old;
		return result;
	}
	
	public void JumpTo(Bounds bounds) {
		transform.position = position = lastTarget = PositionCameraWithBounds(bounds);
	}
	
	public void Disable() {
		SceneTicker.Remove(Tick);
	}
}

[Serializable]
public class CameraWobble {
	public float DeltaX = 0.25f;
	public float DeltaY = 0.15f;
	public float PeriodX = 5;
	public float PeriodY = 3;
}
