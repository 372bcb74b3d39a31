/*
 * Drives a pursuer that sits idle until BulletBoy occupies the Watch cannon, then plays an intro,
 * launches itself and follows BulletBoy from cannon to cannon. Follow runs on the scene ticker
 * before cannons: it starts Chase, records each BulletBoy shot in bulletBoyFires, and moves
 * PoliceState to AfterChase when BulletBoy dies, falls or reaches FinalCannon. When the pursuer
 * lands in a cannon, FireWhenReady sets fired, either through a PoliceManFireScript on that cannon
 * or from its PoliceManCannonSettings. LateTick clears fired in the late pass. CheckpointReset
 * puts everything back to the seated idle state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public enum PoliceState
{
	Idle = 0,
	Chasing,
	AfterChase
}

public class PoliceMan : Cannoneer
{
	/// <summary>
	/// Idle, then Chasing, then AfterChase. Chase starts only from Idle, and only CheckpointReset
	/// returns the state to Idle.
	/// </summary>
	public PoliceState PoliceState;
	private BulletBoy bulletBoy;
	public Cannon     Watch;
	public Cannon     FinalCannon;

	public Vector3 StartGravity = Vector3.down * 0.3f;
	public float   StartAngle   = 45;
	public float   StartSpeed   = 20;
	public float   CameraAngle  = -15;

	public Camera   CloseupCamera;
	public AudioClip MusicIntro;
	public AudioClip Siren;
	public AudioClip SirenShutdown;
	/// <summary>
	/// Time.time of the last taunt, used to keep taunts at least 2 seconds apart.
	/// </summary>
	private float lastTauntTime      = 0;
	/// <summary>
	/// Fallback used when a cannon has no PoliceManCannonSettings. It is added in Start with
	/// default values.
	/// </summary>
	private PoliceManCannonSettings defaultCannonSettings = null;
	private AudioSource             chaseMusic;
	private AudioSource             siren;
	private bool                    fired = false;

	public AudioClip[] Taunts        = new AudioClip[0];
	public AudioClip[] SuspectDown   = new AudioClip[0];
	private int        lastTaunt     = -1;
	public  Vector3    HitSomethingForce  = Vector3.back * 50;
	public  Vector3    HitSomethingTorque = Vector3.up   * 20;

	/// <summary>
	/// Every shot BulletBoy fires during a chase, in order. FireWhenReady and the fire scripts look
	/// up the last entry for a cannon. The list is emptied on checkpoint reset.
	/// </summary>
	public List<BulletBoyFire> bulletBoyFires = new List<BulletBoyFire>();

	public class BulletBoyFire
	{
		public float time;
		public Cannon cannon;
		public Quaternion rotation;
		public Vector3 position;
	}

	public event Action OnStopMusic;
	public event Action OnPlayMusic;

	/// <summary>
	/// Set to false after the first chase and never set back, so later chases skip the closeup
	/// camera and the music intro.
	/// </summary>
	public bool playIntro = true;

	[HideInInspector]
	public override bool Fired
	{
		get
		{
			return fired;
		}
	}

	/// <summary>
	/// LateTick clears fired and Follow drives the chase. Both are registered here, so they run for
	/// the whole life of the scene.
	/// </summary>
	protected override void Start()
	{
		defaultCannonSettings = gameObject.AddComponent<PoliceManCannonSettings>();

		bulletBoy = GameObject.Find("BulletBoy").GetComponent<BulletBoy>();

		SceneTicker.Ticker.Add(TickerPriority.Late, LateTick);
		SceneTicker.Ticker.Add(TickerPriority.BeforeCannon, Follow);
		if (GameObject.Find("ChaseMusic")) {
			chaseMusic = GameObject.Find("ChaseMusic").GetComponent<AudioSource>();
		}

		if (Siren) {
			GameObject sirenSource = new GameObject("Siren");
			siren        = sirenSource.AddComponent<AudioSource>();
			siren.volume = 0.6f;
			siren.clip   = Siren;
			siren.loop   = true;
		}

		base.Start();

		// Registers this transform as a zone activator with a distance of 5.
		Zone.activators.Add(new Activator { distance = 5, transform  = transform });
		PlayAnimation("Sitting");
		this.ResetAnimation();
	}

	public override void CheckpointReset()
	{
		base.CheckpointReset();
		if (CurrentCannon != null)
		{
			CurrentCannon.Exit();
		}
		State = CannoneerState.Idle;
		PoliceState = PoliceState.Idle;
		bulletBoyFires.Clear();
		if (siren)
		{
			siren.Stop();
		}
		DisableRagdoll();
		CloseupCamera.gameObject.SetActive(false);
		PlayAnimation("Sitting");
		this.FindChild("SirenLight").gameObject.SetActive(false);
	}

	/// <summary>
	/// Follow calls this on every tick while BulletBoy sits in Watch. The Idle guard makes all
	/// calls after the first return at once.
	/// </summary>
	public IEnumerator Chase()
	{
		if (PoliceState != PoliceState.Idle) {
			yield break;
		}
		PoliceState = PoliceState.Chasing;

		if (OnStopMusic != null) 
		{
			OnStopMusic();
		}
		RunCoroutine(RotateCamera(Quaternion.AngleAxis(CameraAngle, Vector3.up)));
		// With the intro, the get-up animation starts 0.6 s into the closeup; without it, the
		// animation starts at once.
		RunCoroutine(PlayGetUpAnimation(playIntro ? 0.6f : 0));

		if (playIntro) {
			var mainCamera = Camera.main;
			BBInput.Instance.enabled = false;
			CloseupCamera.gameObject.SetActive(true);
			mainCamera.enabled = false;
			CloseupCamera.GetComponent<Animation>().Play();
			CloseupCamera.GetComponent<AudioSource>().Play();
			yield return TickerWait.ForAnimation(CloseupCamera);

			mainCamera.enabled = true;
			CloseupCamera.gameObject.SetActive(false);
			BBInput.Instance.enabled  = true;
		} else {
			// Without the intro, this fixed 7/6 s pause stands in for the length of the closeup
			// animation.
			yield return TickerWait.ForSeconds(7f / 6, TickerPriority.First);
		}
		PlayAnimation("Fly");
		this.FindChild("SirenLight").gameObject.SetActive(true);
		if (siren)
		{
			siren.Play();
		}
		if (playIntro) {
			RunCoroutine(PlayMusicWithIntro());
		} else if (chaseMusic && !chaseMusic.isPlaying) {
			chaseMusic.Play();
		}

		if (playIntro) {
			yield return TickerWait.ForSeconds(0.5f, TickerPriority.First);
		}
		playIntro = false;

		// Restores the starting pose before launching. The launch velocity is up rotated by
		// StartAngle about the back axis, times StartSpeed: for example, 45 degrees at a speed of
		// 20.
		transform.localPosition = startPosition;
		transform.localRotation = startRotation;
		Fire(transform.position,
			Quaternion.AngleAxis(StartAngle, Vector3.back) * Vector3.up * StartSpeed,
			Vector3.zero, StartGravity, 0);
	}

	private IEnumerator PlayMusicWithIntro() 
	{
		if (MusicIntro) {
			AudioSource.PlayClipAtPoint(MusicIntro, Vector3.zero);
			// Starts the chase music 0.1 s before the intro clip ends, so the two overlap
			// slightly.
			yield return TickerWait.ForSeconds(MusicIntro.length - 0.1f, TickerPriority.First);
		}
		if (chaseMusic) {
			chaseMusic.Play();
		}
	}

	public void SetFired()
	{
		fired = true;
	}

	private IEnumerator PlayGetUpAnimation(float delay)
	{
		if (delay > 0)
		{
			yield return TickerWait.ForSeconds(delay, TickerPriority.First);
		}
		PlayAnimation("GetUp");

	}

	/// <summary>
	/// Reacts only while flying into a cannon's collider. Any occupant is encountered first. The
	/// pursuer enters the cannon only once the chase has begun, and uses FireWhenReady only for
	/// cannons that do not fire on their own.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		CannonCollider cannonCollider = other.GetComponent<CannonCollider>();
		if (cannonCollider != null && this.State == CannoneerState.Flying)
		{
			var cannon = cannonCollider.transform.parent.GetComponent<Cannon>();

			Encounter(cannon.Cannoneer);

			if (this.PoliceState != PoliceState.Idle) 
			{
				cannon.Enter(this);
				if (!cannon.AutoFire)
				{
					RunCoroutine(FireWhenReady());
				}
			}
		}
	}

	public override void OnChildCollisionEnter(Collider self, Collider other)
	{
	}

	/// <summary>
	/// Meeting BulletBoy pulls it out of its cannon, fires it down and back at a speed of about
	/// 4.2, and makes it die falling.
	/// </summary>
	public override void Encounter(Cannoneer other)
	{
		if (other == bulletBoy)
		{
			if (other.CurrentCannon)
			{
				other.CurrentCannon.Exit();
			}
			this.BulletBoy.Fire(this.BulletBoy.transform.position,
				(Vector3.down + Vector3.back) * 3, Vector3.zero, StartGravity, 0);
			this.BulletBoy.DieFalling("policeMan");
		}
	}

	/// <summary>
	/// A fire script on the cannon takes over completely. Otherwise the pursuer waits based on its
	/// distance to BulletBoy, for example 0.25 s at 15 units and none at 25 units or more. It then
	/// uses the first rule that applies: FireDirections, then BulletBoy's last shot from this
	/// cannon, then WatchCannon, and finally firing at once.
	/// </summary>
	private IEnumerator FireWhenReady()
	{
		var fireScript = this.CurrentCannon.GetComponent<PoliceManFireScript>();
		if (fireScript != null)
		{
			RunCoroutine(fireScript.FireWhenReady(this));
			yield break;
		}

		float bbDistance = (bulletBoy.transform.position - transform.position).magnitude;
		if (bbDistance < 10) {
			yield return TickerWait.ForSeconds(0.35f, TickerPriority.First);
		} else if (bbDistance < 20) {
			yield return TickerWait.ForSeconds(0.25f, TickerPriority.First);
		} else if (bbDistance < 25) {
			yield return TickerWait.ForSeconds(0.1f, TickerPriority.First);
		}
		var bbFire = bulletBoyFires.LastOrDefault(f => f.cannon == this.CurrentCannon);
		var cannonSettings = this.CurrentCannon.GetComponent<PoliceManCannonSettings>();
		cannonSettings = cannonSettings != null ? cannonSettings : defaultCannonSettings;
		// Polls until the cannon is left or BulletBoy is dying or falling. The break leaves only
		// the foreach, so fired is set again on every tick the cannon points within 1 degree of a
		// listed angle.
		if (cannonSettings.FireDirections != null && cannonSettings.FireDirections.Length > 0)
		{
			while (CurrentCannon != null &&
				bulletBoy.State != CannoneerState.Dying &&
				bulletBoy.State != CannoneerState.Falling)
			{
				var cannonDir = CurrentCannon.Rotation.LogicAtTime(GameTime.FixedTime);
				foreach (var angle in cannonSettings.FireDirections)
				{
					if (Quaternion.Angle(cannonDir, Util.AngleToQuaternion(angle)) < 1)
					{
						fired = true;
						break;
					}
				}
				yield return TickerWait.ForUpdate(TickerPriority.BeforeCannon);
			}
		}
		else if (bbFire != null) {
			while (CurrentCannon != null &&
				bulletBoy.State != CannoneerState.Dying)
			{
				// Fires at once if the cannon does not rotate. Otherwise, with TakeDifferentPath
				// false, it fires when the current rotation equals the one BulletBoy fired at;
				// with TakeDifferentPath true, it fires when the rotation differs.
				bool isBBDirection = bbFire.rotation == CurrentCannon.Rotation.LogicAtTime(GameTime.FixedTime);
				if (!this.CurrentCannon.Rotation.Move ||
					(isBBDirection != cannonSettings.TakeDifferentPath))
				{
					fired = true;
					break;
				}
				yield return TickerWait.ForUpdate(TickerPriority.BeforeCannon);
			}
		}
		else if (cannonSettings.WatchCannon != null)
		{
			// Waits until WatchCannon is occupied (when WatchCannonMustFire is false) or BulletBoy
			// has fired from it, then adds 0.3 s.
			while ((cannonSettings.WatchCannon.Cannoneer == null || cannonSettings.WatchCannonMustFire) &&
				!bulletBoyFires.Any(c => c.cannon == cannonSettings.WatchCannon))
			{
				yield return TickerWait.ForUpdate(TickerPriority.BeforeCannon);
			}
			yield return TickerWait.ForSeconds(0.3f, TickerPriority.BeforeCannon);
			fired = true;
		}
		else
		{
			fired = true;
		}
	}

	/// <summary>
	/// Clears fired on the late pass, after the ticks that read it.
	/// </summary>
	private void LateTick()
	{
		fired = false;
	}

	private void Follow()
	{
		if (Watch != null && Watch.Cannoneer is BulletBoy)
		{
			RunCoroutine(Chase());
		}
		// Everything below runs only during Chasing. Once PoliceState becomes AfterChase, later
		// ticks stop recording shots.
		if (PoliceState != PoliceState.Chasing || bulletBoy == null)
		{
			return;
		}
		if (bulletBoy.State == CannoneerState.Dying || bulletBoy.State == CannoneerState.Falling)
		{
			if (this.PoliceState != PoliceState.AfterChase)
			{
				// The inner check makes the "suspect down" clip play once, at the switch to
				// AfterChase.
				if (SuspectDown.Length > 0)
				{
					GetComponent<AudioSource>().PlayOneShot(SuspectDown[UnityEngine.Random.Range(0, SuspectDown.Length)]);
				}
				this.PoliceState = PoliceState.AfterChase;
			}
		}

		if (FinalCannon != null && FinalCannon.Cannoneer is BulletBoy)
		{
			this.PoliceState = PoliceState.AfterChase;
		}

		if (bulletBoy.Fired && bulletBoy.CurrentCannon != null)
		{
			// Stores the cannon's logical rotation at fire time, which FireWhenReady later
			// compares with exact equality.
			bulletBoyFires.Add(new BulletBoyFire {
				time = GameTime.FixedTime,
				cannon = bulletBoy.CurrentCannon,
				position = bulletBoy.CurrentCannon.ActualTransform.position,
				rotation = bulletBoy.CurrentCannon.Rotation.LogicAtTime(GameTime.FixedTime)
			});
			// Taunts only after more than 4 recorded shots, on a 1-in-3 roll (Range(0, 3) returns
			// 0, 1 or 2), and at least 2 s after the last taunt.
			if (bulletBoyFires.Count > 4 && UnityEngine.Random.Range(0, 3) == 0 &&
				Time.time - lastTauntTime > 2)
			{
				lastTauntTime = Time.time;
				RunCoroutine(TauntAfter(0.5f));
			}
		}
	}

	/// <summary>
	/// Rerolls at most Taunts.Length times to avoid repeating the last clip. With a single clip,
	/// the loop gives up after one reroll and plays it again.
	/// </summary>
	private IEnumerator TauntAfter(float seconds)
	{
		yield return TickerWait.ForSeconds(seconds, TickerPriority.First);
		if (Taunts.Length > 0)
		{
			int taunt = UnityEngine.Random.Range(0, Taunts.Length);
			int count = 0;
			while (taunt == lastTaunt && count < Taunts.Length)
			{
				taunt = UnityEngine.Random.Range(0, Taunts.Length);
				count++;
			}
			lastTaunt = taunt;
			GetComponent<AudioSource>().PlayOneShot(Taunts[taunt]);
		}
	}

	/// <summary>
	/// Eases the main camera's local rotation over 1 s of game time, then sets the target exactly
	/// so no easing remainder is left.
	/// </summary>
	private IEnumerator RotateCamera(Quaternion target)
	{
		var cameraTransform = Camera.main.transform;
		var startRotation = cameraTransform.localRotation;
		var startTime = GameTime.FixedTime;
		var duration = 1;
		while (GameTime.FixedTime < startTime + duration)
		{
			var t = Tween.CubicEaseInOut(GameTime.FixedTime - startTime, 0, 1, duration);
			cameraTransform.localRotation = Quaternion.Slerp(startRotation, target, t);
			yield return TickerWait.ForUpdate(TickerPriority.First);
		}
		cameraTransform.localRotation = target;
	}

	/// <summary>
	/// Colliding with an obstacle is ignored here; any other hit runs the base handling and then
	/// ends the chase.
	/// </summary>
	public override void HitSomething(Collider other, RaycastHit? hitInfo = null, string cause = "hitSomething")
	{
		if (other.GetComponent<Obstacle>() != null)
		{
			return;
		}
		base.HitSomething(other, hitInfo, cause);
		EndChase();
	}

	/// <summary>
	/// Undoes what Chase set up: the camera turn, siren, light and chase music. OnPlayMusic lets
	/// listeners resume their own music.
	/// </summary>
	public void EndChase()
	{
		RunCoroutine(RotateCamera(Quaternion.identity));
		if (siren)
		{
			siren.Stop();
		}
		if (SirenShutdown)
		{
			AudioSource.PlayClipAtPoint(SirenShutdown, Vector3.zero);
		}
		if (chaseMusic)
		{
			chaseMusic.Stop();
		}
		if (OnPlayMusic != null)
		{
			OnPlayMusic();
		}
		this.FindChild("SirenLight").gameObject.SetActive(false);
	}

	/// <summary>
	/// Plays the fall animation at double speed, turns the body into a solid physics object, and
	/// knocks it back and spins it with impulses.
	/// </summary>
	public override void EnableRagdoll()
	{
		PlayAnimation("Fall");
		var animation = GetComponentInChildren<Animation>();

		foreach (AnimationState state in animation)
		{
			state.speed = 2.0f;
		}
		GetComponent<Rigidbody>().isKinematic = false;
		GetComponent<Collider>().isTrigger    = false;
		GetComponent<Rigidbody>().AddForce(HitSomethingForce, ForceMode.Impulse);
		GetComponent<Rigidbody>().AddTorque(HitSomethingTorque, ForceMode.Impulse);
	}

	/// <summary>
	/// Reverses EnableRagdoll: the body becomes kinematic and a trigger again, and animations
	/// return to normal speed.
	/// </summary>
	public void DisableRagdoll()
	{
		GetComponent<Rigidbody>().isKinematic = true;
		GetComponent<Collider>().isTrigger    = true;

		var animation = GetComponentInChildren<Animation>();
		if (animation != null)
		{
			foreach (AnimationState state in animation)
			{
				state.speed = 1.0f;
			}
		}
	}

}
