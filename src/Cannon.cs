using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A cannon: seats a cannoneer (Enter), turns and moves its barrel (ActualTransform) on game time
/// and fires the cannoneer along its logic rotation, on input, on its own (AutoFire) or when told.
/// The barrel is the child that carries the CannonCollider.
/// </summary>
public class Cannon : BaseMonoBehaviour {

	/// <summary>
	/// Gravity of a normal launch, in ProjectileTrajectory units (a bounce uses the weaker 0.3).
	/// </summary>
	public static readonly Vector3 DefaultGravity = Vector3.down * 0.4f;

	/// <summary>
	/// Whether entering a checkpoint cannon makes it the character's restart cannon.
	/// </summary>
	public static bool SaveCheckpoint = true;

	/// <summary>
	/// Seconds the cannoneer takes to slide into the seat after entering.
	/// </summary>
	const float EnterDuration = 0.1f;

	public CannonRotation Rotation = new CannonRotation();
	public GameObjectTranslation Translation = new GameObjectTranslation();
	public float FireSpeed = 20;
	public Vector3 FireGravity = DefaultGravity;
	public float NoGravityTime;
	/// <summary>
	/// Seat distance from the barrel's origin along its up axis.
	/// </summary>
	public float CannoneerOffset;
	/// <summary>
	/// Share of AdditionalSpeed (the carrier's velocity) given to the shot.
	/// </summary>
	public float InertialWeight;
	public bool AutoFire;
	public float AutoFireDelay = 0.5f;
	public bool IsCheckpoint;
	public bool IsSafeStart;
	public Cannon SafeStartReplacement;

	[HideInInspector]
	public bool KeepAliveAlways;
	[HideInInspector]
	public bool IsRunnerSectionStart;
	/// <summary>
	/// Set when another script drives ActualTransform's rotation and LogicRotation.
	/// </summary>
	[HideInInspector]
	public bool CustomMovement;
	[HideInInspector]
	public Vector3 AdditionalSpeed;
	[HideInInspector]
	public Quaternion LogicRotation = Quaternion.identity;

	public event Action OnEnter;
	public event EventHandler Fired;

	public Cannoneer Cannoneer { get; private set; }
	public float EnterTime { get; private set; }

	Vector3 enterFrom;
	Transform actualTransform;

	public Transform ActualTransform {
		get {
			if (actualTransform == null) {
				var collider = GetComponentInChildren<CannonCollider>(true);
				actualTransform = collider != null ? collider.transform : transform;
			}
			return actualTransform;
		}
	}

	public Rigidbody ActualRigidbody {
		get {
			return ActualTransform.GetComponent<Rigidbody>();
		}
	}

	public bool OnEnterTrajectory {
		get {
			return Cannoneer != null && GameTime.FixedTime - EnterTime < EnterDuration;
		}
	}

	public bool Move {
		get {
			return Rotation.Move;
		}
	}

	public float StartTimeOffset {
		set {
			Rotation.StartTimeOffset = value;
		}
	}

	public override void Init() {
		base.Init();
		LocalTickerAdd(TickerPriority.Cannon, Tick);
		if (CannonManager.HasInstance()) {
			CannonManager.Instance.Cannons.Add(this);
		}
	}

	protected override void OnDestroy() {
		if (CannonManager.HasInstance()) {
			CannonManager.Instance.Cannons.Remove(this);
		}
		base.OnDestroy();
	}

	/// <summary>
	/// The reset stops the cannon's coroutines; an occupant seated before it keeps its fire wait.
	/// </summary>
	public override void CheckpointReset() {
		base.CheckpointReset();
		if (Cannoneer != null) {
			RunCoroutine(WaitToFire(Cannoneer));
		}
	}

	/// <summary>
	/// Poses the barrel for the current game time and keeps the occupant seated.
	/// </summary>
	public void Tick() {
		float time = GameTime.FixedTime;
		if (ActualTransform != transform) {
			if (!CustomMovement) {
				ActualTransform.localRotation = Rotation.ViewAtTime(time);
			}
			ActualTransform.localPosition = Translation.AtTime(time);
		}
		if (!CustomMovement) {
			LogicRotation = Rotation.LogicAtTime(time);
		}
		UpdateCannoneer();
	}

	public void UpdateCannoneer() {
		if (Cannoneer == null) {
			return;
		}
		Vector3 seat = Seat;
		float entered = (GameTime.FixedTime - EnterTime) / EnterDuration;
		Cannoneer.transform.position = entered < 1 ? Vector3.Lerp(enterFrom, seat, entered) : seat;
		Cannoneer.transform.rotation = ActualTransform.rotation;
	}

	Vector3 Seat {
		get { return ActualTransform.position + ActualTransform.rotation * (Vector3.up * CannoneerOffset); }
	}

	public void Enter(Cannoneer cannoneer) {
		if (cannoneer.CurrentCannon != null && cannoneer.CurrentCannon != this) {
			cannoneer.CurrentCannon.Exit();
		}
		StopCoroutines();
		Cannoneer = cannoneer;
		cannoneer.CurrentCannon = this;
		EnterTime = GameTime.FixedTime;
		// Only a landing slides into the seat: a reset or revive seats at once (the section's ticker runs only near the character).
		enterFrom = cannoneer.State == CannoneerState.Flying ? cannoneer.transform.position : Seat;
		cannoneer.CedeControl();
		cannoneer.ClearFired();
		cannoneer.EnteredCannon(this);
		UpdateCannoneer();
		RunCoroutine(WaitToFire(cannoneer));

		if (OnEnter != null) {
			OnEnter();
		}
		if (cannoneer is BulletBoy) {
			if (CannonManager.HasInstance()) {
				CannonManager.Instance.CannonEntered(this);
			}
			if (Recorder.HasInstance()) {
				Recorder.Instance.EnterCannon(this);
			}
			if (IsCheckpoint && SaveCheckpoint) {
				((BulletBoy)cannoneer).TemporaryCheckpoint = this;
			}
		}
	}

	/// <summary>
	/// Fires once the seat is reached and the occupant taps (unless a CannonControl fires on
	/// release) or, for an auto-fire cannon, AutoFireDelay after entering.
	/// </summary>
	IEnumerator WaitToFire(Cannoneer cannoneer) {
		while (Cannoneer == cannoneer) {
			if (!OnEnterTrajectory) {
				var control = GetComponent<CannonControl>();
				if (AutoFire ? GameTime.FixedTime - EnterTime >= AutoFireDelay : cannoneer.Fired && (control == null || !control.enabled)) {
					Fire();
					yield break;
				}
			}
			yield return TickerWait.ForUpdate(TickerPriority.Cannon);
		}
	}

	/// <summary>
	/// Fires the occupant now along the logic rotation, from the barrel's position.
	/// </summary>
	public void Fire() {
		var cannoneer = Cannoneer;
		if (cannoneer == null) {
			return;
		}
		float time = GameTime.FixedTime;
		if (!CustomMovement) {
			LogicRotation = Rotation.LogicAtTime(time);
		}
		Vector3 position = transform.position + Translation.AtTime(time);
		Vector3 speed = transform.rotation * LogicRotation * Vector3.up * FireSpeed;

		// LastCannon is set first: OnFire listeners (MultiBBAbility) read it during the shot.
		cannoneer.LastCannon = this;
		cannoneer.CurrentCannon = null;
		Cannoneer = null;
		StopCoroutines();
		cannoneer.Fire(position, speed, AdditionalSpeed * InertialWeight, FireGravity, NoGravityTime);

		if (Fired != null) {
			Fired(this, EventArgs.Empty);
		}
		if (cannoneer is BulletBoy && CannonManager.HasInstance()) {
			CannonManager.Instance.CannonFired(this);
		}
	}

	/// <summary>
	/// Lets the occupant go without launching it.
	/// </summary>
	public void Exit() {
		if (Cannoneer != null && Cannoneer.CurrentCannon == this) {
			Cannoneer.CurrentCannon = null;
		}
		Cannoneer = null;
		StopCoroutines();
	}

	/// <summary>
	/// A track cannon ran off its track: the occupant falls and the barrel is switched off.
	/// </summary>
	public void Break() {
		var cannoneer = Cannoneer;
		Exit();
		if (cannoneer is BulletBoy) {
			((BulletBoy)cannoneer).DieFalling("cannonBreak");
		}
		if (!KeepAliveAlways && ActualTransform != transform) {
			ActualTransform.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Switches the barrel back on (called every tick while on the active part of a track).
	/// </summary>
	public void Activate() {
		if (!ActualTransform.gameObject.activeSelf) {
			ActualTransform.gameObject.SetActive(true);
		}
	}

	public void StartMoving() {
		Rotation.Move = true;
		Translation.Move = true;
	}

	public void StopMoving() {
		Rotation.Move = false;
		Translation.Move = false;
	}

	/// <summary>
	/// Shows with the scene's CannonStyle materials whether the cannon rotates and fires on its own.
	/// </summary>
	public void UpdateStyle() {
		var style = FindObjectOfType<CannonStyle>();
		var renderer = ActualTransform.GetComponentInChildren<Renderer>();
		if (style == null || renderer == null) {
			return;
		}
		bool rotates = Rotation.ActualDirections != null && Rotation.ActualDirections.Length > 1;
		if (AutoFire) {
			renderer.sharedMaterial = rotates ? style.AutoRotateMaterial : style.AutoMaterial;
		} else {
			renderer.sharedMaterial = rotates ? style.RotateMaterial : style.CommonMaterial;
		}
	}
}
