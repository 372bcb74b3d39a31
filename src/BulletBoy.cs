using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BulletBoy : Cannoneer {

	#region Events
	/// <summary>
	/// Occurs when on fire.
	/// </summary>
	public event Action OnFire;
	/// <summary>
	/// Occurs when on dying.
	/// </summary>
	public event Action OnDying;
	/// <summary>
	/// Occurs when on dead.
	/// </summary>
	public event Action OnDead;

	#endregion
	
	#region Instance	

	protected override void Awake () {
		base.Awake ();
		// Only reports a duplicate; the first instance found stays the one in use.
		if (instance != null && instance != this) {
			Debug.LogError ("There are two instances of " + typeof(BulletBoy).FullName + "!");
		}
	}

	protected override void OnDestroy () {
		base.OnDestroy ();
		if (instance == this) {
			instance = null;
		}
	}

	static BulletBoy instance;

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static BulletBoy Instance {
		get {
			if (instance != null) {
				return instance;
			}
			// Found lazily by object name, so the object must be called "BulletBoy".
			var bb = GameObject.Find ("BulletBoy");
			if (bb) {
				instance = bb.GetComponent<BulletBoy> ();
			}
			return instance;
		}
	}

	#endregion

	#region Members

	/// <summary>
	/// The start cannon.
	/// </summary>
	public Cannon StartCannon;
	[HideInInspector]
	/// <summary>
	/// The temporary checkpoint.
	/// </summary>
	public Cannon TemporaryCheckpoint;
	/// <summary>
	/// The character.
	/// </summary>
	public Character Character;
	[HideInInspector]
	/// <summary>
	/// The wind.
	/// </summary>
	public Wind Wind;
	/// <summary>
	/// Keeps the fly animation from being played when firing.
	/// </summary>
	public bool OverrideAnimation = false;
	/// <summary>
	/// The die falling delay.
	/// </summary>
	public float DieFallingDelay = 1.5f;

	/// <summary>
	/// The ragdoll.
	/// </summary>
	GameObject ragdoll;
	List<Collider> cameraTargetStack = new List<Collider> ();

	Vector3 bbMeshLocalPosition;
	bool inDieCoroutine;
	bool playedCheerClip;
	FocusCamera focusCamera;
	TrailRenderer trailRenderer;
	IEnumerator flipCoroutine;

	/// <summary>
	/// Gets the camera target.
	/// </summary>
	/// <value>The camera target.</value>
	[HideInInspector]
	public Collider  CameraTarget {
		get {
			// Picks the target with the highest CameraTarget priority. Ties go to the one added
			// last, because the test uses <=. Each collider's parent must carry a CameraTarget.
			var highestPriority = int.MinValue;
			Collider collider = null;
			for (var i = 0; i < cameraTargetStack.Count; i++) {
				var cameraTarget = cameraTargetStack [i];
				var ct = cameraTarget.transform.parent.GetComponent<CameraTarget> ();
				if (highestPriority <= ct.Priority) {
					collider = cameraTarget;
					highestPriority = ct.Priority;
				}
			}
			return collider;
		}
	}

	/// <summary>
	/// The character gear accessor.
	/// </summary>
	/// <value>The gear.</value>
	public BulletBoyGear Gear {
		get {
			return Character != null ? Character.Gear : null;
		}
	}
		
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="BulletBoy"/> fired.
	/// </summary>
	/// <value><c>true</c> if fired; otherwise, <c>false</c>.</value>
	[HideInInspector]
	public override bool Fired {
		get {
			return BBInput.Instance.Fired;
		}
	}

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="BulletBoy"/> is firing.
	/// 
	/// Firing means that the user is pressing the button to fire at all times, during flight.
	/// </summary>
	/// <value><c>true</c> if firing; otherwise, <c>false</c>.</value>
	[HideInInspector]
	public bool Firing {
		get {
			return BBInput.Instance.Firing;
		}
	}

	/// <summary>
	/// Gets or sets the actual start cannon.
	/// </summary>
	/// <value>The actual start cannon.</value>
	public Cannon ActualStartCannon {
		get {
			// TemporaryCheckpoint if it is set, otherwise StartCannon.
			return TemporaryCheckpoint??StartCannon;
		}
	}

	/// <summary>
	/// Gets the trail renderer.
	/// </summary>
	/// <value>The trail renderer.</value>
	public TrailRenderer TrailRenderer {
		get {
			if (trailRenderer == null) {
				// In play mode the trail is copied onto a separate root object, so it is not moved
				// along with the character's transform; the original trail is hidden.
				var originalTrailRenderer = GetComponentInChildren<TrailRenderer> ();
				if (Application.isPlaying) {
					originalTrailRenderer.enabled = false;
					var trailRendererGameObject = new GameObject ();
					trailRendererGameObject.name = "BulletBoyTrail";
					trailRenderer = trailRendererGameObject.AddComponent<TrailRenderer> ();
					trailRenderer.endWidth = originalTrailRenderer.endWidth;
					trailRenderer.startWidth = originalTrailRenderer.startWidth;
					trailRenderer.time = originalTrailRenderer.time;
					trailRenderer.sharedMaterials = originalTrailRenderer.sharedMaterials;
				}
			}
			return trailRenderer;
		}
	}

	/// <summary>
	/// Initializes the instance, enters the start cannon and sets up the trail renderer.
	/// </summary>
	public override void Init () {
		base.Init ();
		if (ActualStartCannon != null) {
			ActualStartCannon.Enter (this);
		}
		trailRenderer = TrailRenderer;
	}

	/// <summary>
	/// Updates the character.
	/// </summary>
	public void UpdateCharacter () {
		
		if (Character != null) {
			// Keeps the current model unless the selected character has changed or the model asks
			// to be reloaded.
			if (Character.Id == RunnerSaveGame.CurrentCharacter && !Character.ReloadOnReset) {
				return;
			}
			Destroy (Character.gameObject);
		}
		Debug.Log ("Loading character " + RunnerSaveGame.CurrentCharacter);
		var prefab = Characters.Instance.FindPrefab (RunnerSaveGame.CurrentCharacter);
		if (prefab == null) {
			Debug.LogWarning ("Character " + RunnerSaveGame.CurrentCharacter + " not found");
			// Falls back to the default character when the saved id has no prefab.
			prefab = Characters.Instance.FindPrefab ("BulletBoy");
		}
		var character = Instantiate (prefab) as GameObject;
		character.transform.parent = transform;
		character.transform.localPosition = Vector3.zero;
		character.transform.localRotation = Quaternion.identity;
		character.transform.localScale = Vector3.one;
		Character = character.GetComponent <Character> ();
		innerAnimation = Character.Mesh.GetComponentInChildren<Animation> ();

		// Stored so CedeControl can put the mesh back after animations have moved it.
		bbMeshLocalPosition = Character.Mesh.transform.localPosition;
	}

	/// <summary>
	/// Use this or override this instead of OnCheckpoint.
	/// </summary>
	public override void CheckpointReset () {
		base.CheckpointReset ();
		if (ActualStartCannon != null) {
			ActualStartCannon.Enter (this);
		}
		if (focusCamera) {
			focusCamera.Reset ();
		}
		if (Character != null) {
			Character.EndLevelCamera.gameObject.SetActive (false);
		}
		// Frees garbage at the reset, a point where a short pause is not noticed.
		GC.Collect ();
		cameraTargetStack.Clear ();
		DisableRagdoll ();

		Invincible = false;
		PowerupInvincible = false;
		StopCoroutines ();
		inDieCoroutine = false;
		UpdateCharacter ();
		// Comes after UpdateCharacter because the ragdoll prefab and its materials come from the
		// current character.
		ResetRagdoll ();
		PlayAnimation ("Idle");

		for (var i = 0; i < Character.Gear.DrillHelmet.Length; i++) {
			Character.Gear.DrillHelmet [i].SetActive (false);
		}
		for (var i = 0; i < Character.Gear.BounceHelmet.Length; i++) {
			Character.Gear.BounceHelmet [i].SetActive (false);
		}
		Character.Gear.BallisticsLaser.SetActive (false);
		Character.Gear.Helmet.SetActive (true);
	}

	/// <summary>
	/// Stops any coroutine.
	/// </summary>
	public override void StopCoroutines () {
		base.StopCoroutines ();
		inDieCoroutine = false;
	}

	/// <summary>
	/// Resets the ragdoll.
	/// </summary>
	public void ResetRagdoll () {
		if (ragdoll) {
			DestroyImmediate (ragdoll);
		}
		ragdoll = Instantiate (Character.RagdollPrefab) as GameObject;
		ragdoll.name = "RagdollBB";
		ragdoll.transform.parent = transform;
		var renderers = ragdoll.GetComponentsInChildren<Renderer> ();
		foreach (var renderer in renderers) {
			// Ragdoll parts that use the shared "BB" material take on the matching part's material
			// from the current mesh, so any skin the character wears is kept.
			if (renderer.sharedMaterial.name == "BB") {
				var originalPart = Character.Mesh.transform.FindChild (renderer.name);
				if (originalPart && originalPart.GetComponent<Renderer>()) {
					renderer.sharedMaterial = originalPart.GetComponent<Renderer> ().sharedMaterial;
				}
			}
		}
		ragdoll.SetActive (false);
	}

	/// <summary>
	/// Per tick update: keeps the trail with the character and plays the cheer clip during flight.
	/// </summary>
	protected override void Tick () {
		if (focusCamera == null) {
			focusCamera = GameObject.Find ("Main Camera").GetComponent<FocusCamera> ();
		}
		base.Tick ();
		if (State == CannoneerState.Flying) {
			TrailRenderer.transform.position = transform.position;
			// The cheer plays once per flight, after 0.8 s in the air and once the direction of
			// travel is more than 45 degrees away from straight down.
			if (!playedCheerClip && GameTime.FixedTime - trajectory.startTime > 0.8f && Vector3.Angle (trajectory.speed, Vector3.down) > 45f) {
				playedCheerClip = true;
				Character.CheerClip.PlaySound ();
			}
		} else {
			playedCheerClip = false;
		}
	}

	private Collider getCameraTarget (Collider cameraTarget) {
		// Prefers a child called "Target" next to the trigger; otherwise it uses the trigger's
		// parent collider.
		var target = cameraTarget.transform.parent.FindChild ("Target");
		if (target != null) {
			return target.GetComponent<Collider> ();
		} else {
			return cameraTarget.transform.parent.GetComponent<Collider> ();
		}
	}

	/// <summary>
	/// Adds the camera target.
	/// </summary>
	/// <param name="target">Target.</param>
	public void AddCameraTarget (Collider target) {
		if (!cameraTargetStack.Contains (target)) {
			cameraTargetStack.Add (target);
		}
	}

	/// <summary>
	/// Removes the camera target.
	/// </summary>
	/// <param name="target">Target.</param>
	public void RemoveCameraTarget (Collider target) {
		cameraTargetStack.Remove (target);
	}

	/// <summary>
	/// The OnCollisionEnter method for child colliders (any collider that isn't the trigger).
	/// </summary>
	/// <param name="self">Self.</param>
	/// <param name="other">Other.</param>
	public override void OnChildCollisionEnter (Collider self, Collider other) {
		base.OnChildCollisionEnter (self, other);
		if (other.GetComponent<Boundary> () != null) {
			// Already dying, so the death is not triggered again.
			if (State == CannoneerState.Dying) {
				return;
			}
			DieFalling ("boundary");
			return;
		} else if (other.GetComponent<CameraTrigger> ()) {
			AddCameraTarget (getCameraTarget (other));
		}
		if (other.gameObject.GetComponent<Rush> ()) {
			other.gameObject.GetComponent<Rush> ().Grab ();
		}
	}

	/// <summary>
	/// The OnCollisionExit method.
	/// </summary>
	/// <param name="self">Self.</param>
	/// <param name="other">Other.</param>
	public override void OnChildCollisionExit (Collider self, Collider other) {
		base.OnChildCollisionExit (self, other);
		if (other.GetComponent<CameraTrigger> ()) {
			RemoveCameraTarget (getCameraTarget (other));
		}
	}

	/// <summary>
	/// Enables the ragdoll.
	/// </summary>
	public override void EnableRagdoll () {
		// Starts the ragdoll at the pose of the mesh so the switch is seamless.
		ragdoll.transform.localPosition = Character.Mesh.transform.localPosition;
		ragdoll.transform.localRotation = Character.Mesh.transform.localRotation;

		if (Character != null && Character.Mesh != null) {
			Character.Mesh.gameObject.SetActive (false);
		}
		ragdoll.SetActive (true);
		this.FindChild ("Collider").gameObject.SetActive (false);

		var childRigidbodies = ragdoll.GetComponentsInChildren<Rigidbody> ();
		foreach (var child in childRigidbodies) {
			child.useGravity = true;
			// Each body part inherits half the flight speed, plus a small random push of at most
			// 0.25 so the limbs spread apart.
			child.velocity = BulletBoy.Speed / 2 + UnityEngine.Random.onUnitSphere / 4;
		}

		RunCoroutine (FollowRagdoll (ragdoll.transform));
	}

	/// <summary>
	/// Disables the ragdoll.
	/// </summary>
	public void DisableRagdoll () {
		if (ragdoll) {
			ragdoll.gameObject.SetActive (false);
		}
		if (Character != null && Character.Mesh != null) {
			Character.Mesh.gameObject.SetActive (true);
		}
		var collider = this.FindChild ("Collider");
		if (collider) {
			collider.gameObject.SetActive (true);
		}
	}

	IEnumerator FollowRagdoll (Transform ragdoll) {
		while (State == CannoneerState.Dying) {
			// The root follows the ragdoll while the ragdoll is pinned to the root's origin, so
			// cameras that track this transform keep following the body.
			transform.position = ragdoll.position;
			ragdoll.localPosition = Vector3.zero;
			yield return TickerWait.ForUpdate ();
		}
	}

	/// <summary>
	/// Dies: notifies listeners, resets the powerups and waits for the revive view before reporting death.
	/// </summary>
	/// <param name="cause">Cause.</param>
	/// <param name="delay">Delay.</param>
	public override void Die (string cause, float delay) {
		Debug.Log ("Died by " + cause);

		if (OnDying != null) {
			OnDying ();
		}
		if (SingletonMonoBehaviour<PowerUpManager>.HasInstance ()) {
			SingletonMonoBehaviour<PowerUpManager>.Instance.Reset ();	
		}
		// Die can be called more than once; inDieCoroutine lets only the first DieCoroutine run.
		if (!IsDying) {
			State = CannoneerState.Dying;
		}
		RunCoroutine (DieCoroutine (delay));
	}

	IEnumerator DieCoroutine (float delay) {
		if (inDieCoroutine) {
			yield break;
		}
		inDieCoroutine = true;
		var startTime = GameTime.FixedTime;
		// Waits until the delay has run out, or stops early if the dying state ends, before
		// showing the revive offer.
		while (IsDying) {
			if (GameTime.FixedTime - startTime > delay) {
				break;
			}
			yield return TickerWait.ForUpdate (TickerPriority.Late);
		}
		yield return TickerWait.ForCoroutine (Gui2.Instance.ReviveView.ReviveCoroutine ());
		// A revive during the offer clears IsDying, and OnDead is then skipped.
		if (!IsDying) {
			inDieCoroutine = false;
			yield break;
		}

		if (OnDead != null) {
			OnDead ();
		}
		inDieCoroutine = false;
	}

	/// <summary>
	/// Dies falling, person exits cannon and falls.
	/// </summary>
	/// <param name="cause">Cause.</param>
	public void DieFalling (string cause) {
		// Ignores the call when already falling or dying, so a death is never reported twice.
		if (State == CannoneerState.Falling || State == CannoneerState.Dying) {
			return;
		}
		if (CurrentCannon != null) {
			CurrentCannon.Exit ();
		}
		State = CannoneerState.Falling;
		Character.FallClip.PlaySound ();
		PlayAnimation ("Fall");
		FixedOrientation = null;
		Die (cause, DieFallingDelay);
	}

	/// <summary>
	/// Cedes the control to another class.
	/// </summary>
	public override void CedeControl () {
		base.CedeControl ();
		ResetRotationSpeed ();
		if (Character != null) {
			Character.Mesh.transform.localPosition = bbMeshLocalPosition;
		}
		StopCoroutines ();
	}

	/// <summary>
	/// Clears the fired and firing input flags.
	/// </summary>
	public override void ClearFired () {
		BBInput.Instance.Fired = false;
		BBInput.Instance.Firing = false;
	}

	/// <summary>
	/// Fire the specified position, speed, inertia, gravity and noGravityTime.
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="speed">Speed.</param>
	/// <param name="inertia">Inertia.</param>
	/// <param name="gravity">Gravity.</param>
	/// <param name="noGravityTime">No gravity time.</param>
	public override void Fire (Vector3 position, Vector3 speed, Vector3 inertia, Vector3 gravity, float noGravityTime = 0) {
		ResetRotationSpeed ();
		FixedOrientation = null;
		// The trail is narrowed and shortened for flight.
		TrailRenderer.time = 0.12f;
		TrailRenderer.startWidth = 0.2f;
		TrailRenderer.endWidth = 0.1f;

		base.Fire (position, speed, inertia, gravity, noGravityTime);
		if (!OverrideAnimation) {
			PlayAnimation ("Fly");
		}
		FixedOrientation = null;
		// A shot within 10 degrees of straight up also schedules a flip at the apex.
		if (Vector3.Angle (speed.normalized, Vector3.up) < 10f) {
			Flip ();
		}
		if (OnFire != null) {
			OnFire ();
		}
	}

	public override void HitSomething (Collider other, RaycastHit? hitInfo = null, string cause = "hitSomething") {
		base.HitSomething (other, hitInfo, cause);
		RunCoroutine (ShakeCamera (0.1f, 0.8f));

	}

	IEnumerator ShakeCamera (float time, float strength) {
		var camera = SingletonMonoBehaviour<FocusCamera>.Instance;
		var random = new System.Random ();
		var startTime = GameTime.FixedTime;
		while (GameTime.FixedTime - startTime < time) {
			// A random offset on each axis within plus or minus half the strength, for example 0.8
			// gives offsets between -0.4 and 0.4.
			camera.Offset = new Vector3 (
				(float)random.NextDouble () * strength - strength / 2,
				(float)random.NextDouble () * strength - strength / 2,
				(float)random.NextDouble () * strength - strength / 2);
			yield return TickerWait.ForUpdate();
		}
		// Puts the camera back in place once the shake time is over.
		camera.Offset = Vector3.zero;
	}

	void ResetRotationSpeed () {
		MaxRotationSpeed = DefaultRotationSpeed;
	}
	public override float DefaultRotationSpeed {
		get {
			return Character!=null ? Character.RotationSpeed : base.DefaultRotationSpeed;
		}
	}

	/// <summary>
	/// Flip this instance.
	/// </summary>
	public void Flip () {
		// Only one flip runs at a time; a new shot restarts its timing.
		if (flipCoroutine != null) {
			HaltCoroutine (flipCoroutine);
		}
		flipCoroutine = FlipCoroutine ();
		RunCoroutine (flipCoroutine);
	}
IEnumerator FlipCoroutine () {
		var marginTime = 1.3f;
		// Starts the flip 1.3 s before the apex; when the apex is closer than that, the wait is
		// negative and the flip starts at once.
		var timeToFlip = trajectory.TimeToApex - marginTime;
		yield return TickerWait.ForSeconds (timeToFlip);
		FixedOrientation = Vector3.up;
		PlayAnimation ("Flip");
		yield return TickerWait.ForSeconds (marginTime);
		yield return TickerWait.ForAnimation (this);
		// After the flip the character faces the other way, so the base fly rotation turns by 180
		// degrees and the spin direction reverses.
		flyRotation += 180;
		MaxRotationSpeed = -MaxRotationSpeed;
		FixedOrientation = null;
		PlayAnimation ("Fly");
	}

	#endregion
}
