/*
 * Runs the boss. Start looks up named scene objects and subscribes to the first checkpoint cannon.
 * Each checkpoint reset restores the saved rotation and restarts main, which keeps the eye pointed
 * at BulletBoy. Stage coroutines wrapped by BossState record progress, so a reset replays only
 * from the furthest stage reached. Routines started through RunBehaviourRoutine are tracked so Hit
 * can halt them together. The angle helpers convert between XY directions, degrees and rotations
 * about Z, and the smoothed turning coroutines use them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Boss : BaseMonoBehaviour {

	/// <summary>
	/// SmoothTime is the shortest smoothing time in followStep, and MaxSpeed caps SmoothDampAngle
	/// there.
	/// </summary>
	public float MaxSpeed = 0.3f, SmoothTime = 0.4f;

	public Cannon exitCannon;

	public GameObject rayPrefab;

	float radius;

	Transform bulletBoy;

	/// <summary>
	/// Only the sign matters. rotateCannons flips it, and BossCannon reads it to pick which side
	/// its cannon turns to.
	/// </summary>
	public float CurrentDirection = -1;

	/// <summary>
	/// Holds routines started by RunBehaviourRoutine until HaltAllBehaviourRoutines halts and
	/// clears them.
	/// </summary>
	List<IEnumerator> behaviourRoutines = new List<IEnumerator> ();

	float currentSpeed;

	public bool AssOpen;

	public Cannon FirstCheckpoint;

	Animation animator;

	GameObject ass;

	IEnumerator currentBehaviour;

	/// <summary>
	/// Holds the highest stage count BossState has reached; unlike currentCheckpoint, it survives
	/// resets.
	/// </summary>
	int lastCheckpoint;

	int currentCheckpoint;

	/// <summary>
	/// Saved when a new stage starts, and put back on the transform by CheckpointReset.
	/// </summary>
	public Quaternion lastRotation;

	public bool ChangingDirection;

	protected override void Start () {
		// Each Find needs the named object to exist, or dereferencing the result throws.
		bulletBoy = GameObject.Find ("BulletBoy").transform;

		ass = GameObject.Find ("Ass");

		animator = transform.FindChild ("Animator").GetComponent<Animation> ();

		createRays ();

		eye = GameObject.Find ("BossOJO").transform;

		mainRay = GameObject.Find ("MainRay").transform;

		base.Start ();

		FirstCheckpoint.OnEnter += onFirstCheckpointEnter;
	}

	void HitFirstStuff () {
		var firstGuard = GameObject.Find ("FirstGuard");
		foreach (var rigidbody in firstGuard.transform.GetComponentsInChildren<Rigidbody>()) {
			rigidbody.isKinematic = false;
			rigidbody.AddExplosionForce (100, firstGuard.transform.position, 5);
		}
	}

	IEnumerator onFirstCheckpointRoutine () {
		// The main ray is hidden while the boss's own animation plays, and shown again once that
		// animation ends.
		mainRay.GetComponent<Animation> ().Stop ();
		mainRay.gameObject.SetActive (false);
		GetComponent<Animation> ().Play ();
		yield return TickerWait.ForAnimation (GetComponent<Animation>());
		mainRay.gameObject.SetActive (true);
	}

	void onFirstCheckpointEnter () {
		RunBehaviourRoutine (onFirstCheckpointRoutine ());
	}

	void resetRays () {
	}

	/// <summary>
	/// Returns the routine it was given so a caller can yield on it or halt it.
	/// </summary>
	IEnumerator RunBehaviourRoutine (IEnumerator routine) {
		behaviourRoutines.Add (routine);
		RunCoroutine (routine);
		return routine;
	}

	void HaltAllBehaviourRoutines () {
		foreach (var routine in behaviourRoutines) {
			HaltCoroutine (routine);
		}
		behaviourRoutines.Clear ();
	}

	void OpenAss () {
		AssOpen = true;
		ass.GetComponent<BossAss> ().Open ();
	}

	void CloseAss () {
		AssOpen = false;
		ass.GetComponent<BossAss> ().Close ();
	}

	public override void CheckpointReset ()
	{
		base.CheckpointReset ();
		transform.rotation = lastRotation;
		mainRay.GetComponent<Animation> ().Stop ();
		mainRay.GetComponent<Animation> ().Rewind ();
		CloseAss ();
		OpenAss ();
		// This lets BossState skip stages already passed. If lastCheckpoint is 3, the first two
		// BossState calls after a reset count 1 and 2 and exit, and the third counts 3 and runs
		// again.
		currentCheckpoint = 0;
		RunCoroutine (main ());
	}

	IEnumerator BossState (IEnumerator coroutine) {
		currentCheckpoint++;
		if (currentCheckpoint < lastCheckpoint) {
			yield break;	
		}
		lastCheckpoint = currentCheckpoint;

		lastRotation = transform.rotation;

		// Later resets respawn BulletBoy at the cannon he was in when this stage began.
		BulletBoy.TemporaryCheckpoint = BulletBoy.LastCannon;

		currentBehaviour = coroutine;

		yield return TickerWait.ForCoroutine(coroutine);

		CloseAss ();
		yield return TickerWait.ForAnimation (animator);
	}

	IEnumerator followBulletBoy () {
		mainRay.GetComponent<Animation> ().Play ();
		var pointer = eye.Find ("Pointer");
		while (true) {
			eye.LookAt (bulletBoy);
			// LookAt aims the eye's forward axis, and multiplying by the inverse of Pointer's
			// local rotation makes the Pointer child face BulletBoy instead.
			eye.transform.localRotation *= Quaternion.Inverse (pointer.localRotation);
			yield return TickerWait.ForUpdate(TickerPriority.First);
		}
	}

	IEnumerator main () {
		yield return TickerWait.ForCoroutine (followBulletBoy ());
	}

	IEnumerator Die () {
		CloseAss ();

		// lookAtAngle(90) maps to the identity rotation, so the boss straightens before the Die
		// clip and the exit cannon's escape.
		yield return TickerWait.ForCoroutine (lookAtAngle (90));

		animator.Play ("Die");
		yield return TickerWait.ForAnimation (animator);
		exitCannon.GetComponent<BossCannon>().Escape ();
	}

	IEnumerator openForHits () {
		yield return TickerWait.ForSeconds (1f, TickerPriority.First);
		OpenAss ();

		yield return TickerWait.ForSeconds (8, TickerPriority.First);

		CloseAss ();
	}

	IEnumerator rotateCannons () {
		// rotate turns by -speed per step, so passing -CurrentDirection * 5 turns CurrentDirection
		// * 5 degrees per step. The wait of FixedDelta * 360 / 5 lasts 72 fixed steps, one full
		// turn if rotate steps once per FixedDelta.
		CurrentDirection = -CurrentDirection;
		var speed = 5f;
		var rotateCoroutine = rotate (-CurrentDirection * speed);
		RunCoroutine (rotateCoroutine);
		ChangingDirection = true;
		yield return TickerWait.ForSeconds (GameTime.FixedDelta * 360f / speed, TickerPriority.First);
		HaltCoroutine (rotateCoroutine);
		ChangingDirection = false;
	}

	IEnumerator quiet () {
		while (true) {
			yield return TickerWait.ForUpdate(TickerPriority.First);			
		}
	}

	int findClosestRayToBB () {
		return 0;
	}

	float getRotationAngle () {
		// Returns the heading of the local up axis in the XY plane in degrees; the identity
		// rotation gives 90.
		var leftVector = transform.rotation * Vector3.up;
		return Mathf.Atan2 (leftVector.y, leftVector.x) * Mathf.Rad2Deg;
	}

	Quaternion lookAt (Transform other) {
		var lookRotation = Quaternion.LookRotation (other.position - transform.position, Vector3.forward);
		return lookRotation * Quaternion.Euler (0,90,90);
	}

	float getAngleFromPosition (Vector3 other) {
		var dir = other - transform.position;
		var angle = Mathf.Atan2 (dir.y, dir.x) * Mathf.Rad2Deg;
		return angle;
	}

	Quaternion degreesToRotation (float angle) {
		// This is the inverse of getRotationAngle: 90 gives AngleAxis(0), the identity, whose up
		// axis has heading 90.
		return Quaternion.AngleAxis (angle - 90, Vector3.forward);
	}

	IEnumerator lookAtAngle (float angle) {
		float speed = 0, current = getRotationAngle ();
		while (true) {
			var lastCurrent = current;
			// This eases toward the target with a smooth time of 0.1 and a maximum speed of 100.
			// The loop ends once a step moves less than 0.01 degrees, without a final yield.
			current = Mathf.SmoothDampAngle (current, angle, ref speed, .1f, 100);
			transform.rotation = degreesToRotation (current);
			if (Mathf.Abs (current - lastCurrent) < .01f) {
				break;
			}
			yield return TickerWait.ForUpdate (TickerPriority.Cannon);
		}
	}

	IEnumerator lookAtPosition (Vector3 position) {
		return lookAtAngle (getAngleFromPosition (position));
	}

	int CannonIndex (Vector3 position) {
		var angle = getAngleFromPosition (position);
		// This puts the angle into 8 sectors of 45 degrees, and adding 720 keeps it positive
		// before the modulo. For example, -90 gives 630 / 45 = 14, then 14 % 8 = 6, which
		// cannonIndexToAngle turns into 270, the same direction.
		var index = Mathf.RoundToInt ((angle + 720) / 45);
		return index % 8;
	}

	int BBCannonIndex () {
		return CannonIndex (bulletBoy.GetComponent<BulletBoy> ().LastCannon.transform.position);
	}

	float cannonIndexToAngle (int index) {
		return index * 360f / 8;
	}

	IEnumerator lookAtBulletBoy () {
		return lookAtAngle (cannonIndexToAngle (BBCannonIndex ()));
	}

	Transform mainRay;

	void createRays () {
	}

	public void Hit () {
		animator.Play ("Hit");
		// The running stage and every tracked behaviour routine stop together, so the hit
		// animation is not overridden.
		HaltCoroutine (currentBehaviour);
		HaltAllBehaviourRoutines ();
		resetRays ();
	}

	IEnumerator rotate (float speed = 1) {
		while (true) {
			transform.Rotate (Vector3.forward, -speed);
			yield return TickerWait.ForUpdate (TickerPriority.Cannon);
		}
	}

	Transform eye;

	IEnumerator follows () {
		while (true) {
			followStep ();
			yield return TickerWait.ForUpdate(TickerPriority.Cannon);
		}
	}

	void followStep () {
		var directionVector = bulletBoy.position - transform.position;
		directionVector.z = 0;

		var leftVector = transform.rotation * Vector3.up;
		float currentAngle = Mathf.Atan2 (leftVector.y, leftVector.x) * Mathf.Rad2Deg;
		float targetAngle = Mathf.Atan2 (directionVector.y, directionVector.x) * Mathf.Rad2Deg;
		float smoothTime = SmoothTime;
		// The smooth time grows with the angle gap, from SmoothTime at 0 to 3 at 180. With
		// SmoothTime 0.4 and a 90 degree gap, this gives 90 / 180 * 2.6 + 0.4 = 1.7.
		smoothTime = (Mathf.Abs(Mathf.DeltaAngle(currentAngle, targetAngle)) / 180.0f * (3.0f - SmoothTime)) + SmoothTime;

		float angle = Mathf.SmoothDampAngle (currentAngle, targetAngle, ref currentSpeed, smoothTime, MaxSpeed);

		float angle_rad = angle * Mathf.Deg2Rad;

		//set the object's rotation to new Vector3
		Vector3 rot = new Vector3 (Mathf.Cos (angle_rad),Mathf.Sin (angle_rad), 0);
		// FromToRotation from up makes the local up axis point along the smoothed heading.
		transform.rotation = Quaternion.FromToRotation (Vector3.up, rot);
	}
}
