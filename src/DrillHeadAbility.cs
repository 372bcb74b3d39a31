/*
 * Lets the boy drill through obstacles while invincible, slowing time, shaking the camera and
 * spraying debris while he is inside one. Activate tests a small sphere around him each frame,
 * tracking which obstacle colliders he has entered and left. Being inside an obstacle or hitting
 * something while invincible spends one drill, at most once per cannon flight. Entering a cannon
 * with no drills left ends the loop, and Reset restores the helmet, sound, debris and game speed.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;
using System.Linq;
using System.Collections.Generic;
using System;

public class DrillHeadAbility : Ability
{

	#region implemented abstract members of Ability

	public override string AbilityId {
		get { return "DrillHead"; }
	}

	#endregion

	/// <summary>
	/// Static pool of three debris effects, created by the first Start and reused round-robin
	/// through nextDebris.
	/// </summary>
	static GameObject[] debris = new GameObject[3];
	public GameObject HotheadDebrisPrefab;

	public override void CheckpointReset ()
	{
	}



	protected override void Start ()
	{
		base.Start ();
		if (debris [0] == null) {
			for (int i = 0; i < debris.Length; i++) {
				debris [i] = GameObject.Instantiate<GameObject> (HotheadDebrisPrefab);
			}
		}
	}

	public override IEnumerator Activate ()
	{
		remaining = GameVars.DrillsPerHelmet;
		usedSinceCannon = false;

		Enabled = true;
		BulletBoy.PowerupInvincible = true;

		if (BulletBoy.CurrentCannon != null) {
			BulletBoy.CurrentCannon.Enter (BulletBoy);
		}

		BulletBoy.Instance.Gear.DrillHelmet [0].SetActive (true);
		BulletBoy.Instance.Gear.DrillHelmet [0].transform.parent.PlayAnimation ("Drill");
		BulletBoy.Instance.Gear.Helmet.SetActive (false);
		BulletBoy.OnEnterCannon -= HandleOnEnterCannon;
		BulletBoy.OnEnterCannon += HandleOnEnterCannon;
		BulletBoy.OnHitSomethingWhilePowerUpInvincible -= HandleOnHitSomethingWhilePowerUpInvincible;
		BulletBoy.OnHitSomethingWhilePowerUpInvincible += HandleOnHitSomethingWhilePowerUpInvincible;
		deactivate = false;
		Gui2.Instance.DrillCounterView.ShowAnimated();

		while (!deactivate) {
			float castSphereRadius = .32f;
			// Radius .32 around the boy; a collider found here but not yet tracked counts as newly
			// entered.
			Collider[] colliders = Physics.OverlapSphere (BulletBoy.transform.position, castSphereRadius);
			Debug.DrawRay (BulletBoy.transform.position, Vector3.up * castSphereRadius);
			for (int i = 0; i < colliders.Length; i++) {
				if (Obstacle.IsObstacle (colliders [i].gameObject) && !currentColliders.Contains(colliders [i])) {
					currentColliders.Add (colliders [i]);
					Obstacle obstacle = colliders [i].GetComponent<Obstacle> ();
					EnterObstacle(obstacle);
					if (!string.IsNullOrEmpty(obstacle.HitAudio)) {
						MainAudio.PlaySound(obstacle.HitAudio);
					}
				}
			}
			// Iterates a copy because stale colliders are removed from the list inside the loop.
			foreach (Collider col in currentColliders.ToArray()) {
				bool found = false;
				for (int i = 0; i < colliders.Length; i++) {
					if (col == colliders [i] ) {
						found = true;
						break;
					}
				}
				if (!found) {
					currentColliders.Remove (col);
					ExitObstacle(col.GetComponent<Obstacle>());					
				}
			}
			// Landing or any other non-flying state ends the drilling effects even while colliders
			// still overlap.
			if (BulletBoy.State != CannoneerState.Flying && inObstacle) {
				ExitObstacle(null);
			}
			if (inObstacle) {
				SpendDrill();
			}
			yield return TickerWait.ForUpdate (TickerPriority.AfterBulletBoy);
		}
	}

	void HandleOnHitSomethingWhilePowerUpInvincible (Collider obj)
	{
		SpendDrill();
	}

	void SpendDrill() {
		// usedSinceCannon caps spending at one drill between cannon entries, however many frames
		// are spent inside obstacles.
		if (remaining > 0 && !usedSinceCannon) {
			usedSinceCannon = true;
			remaining--;
			// With 3 drills per helmet, the first spend leaves 2 and sets the counter to 1 - 2/3 ≈
			// 0.33.
			Gui2.Instance.DrillCounterView.SetCounter(1-remaining*1f/GameVars.DrillsPerHelmet);
			Gui2.Instance.DrillCounterView.Play("Count");
		}
	}

	void HandleOnEnterCannon (Cannon cannon)
	{
		usedSinceCannon = false;
		if (Enabled) {
			// The loop in Activate stops at the first cannon entry after the last drill is spent.
			if (remaining <= 0) {
				deactivate = true;
			}
			ChooseHelmet(BulletBoy.Gear.DrillHelmet, remaining, GameVars.DrillsPerHelmet, 1);
		}
	}

	void EnterObstacle (Obstacle obstacle)
	{
		if (BulletBoy.State == CannoneerState.Flying) {
			if (obstacle != null && obstacle.RagdollPrefab == null) {
				BulletBoy.EmitSparks (BulletBoy.transform.position);
			}
			inObstacle = true;
			MainAudio.PlaySound("Drilling");
			// Stops any earlier shake coroutine so only one runs; time drops to timeScale, .25 by
			// default.
			HaltCoroutine (currentDrillCoroutine);
			RunCoroutine (currentDrillCoroutine = DrillCoroutine ());
			GameTime.Slow (timeScale, SlowMoPriority.DrillHead);
		}
	}

	void ExitObstacle(Obstacle obstacle) {
		if (obstacle != null && obstacle.RagdollPrefab == null) {
			BulletBoy.EmitSparks (BulletBoy.transform.position);
		}
		MainAudio.StopSound("Drilling");
		HaltCoroutine (currentDrillCoroutine);
		HideCurrentDebris ();
		GameTime.NormalSpeed (SlowMoPriority.DrillHead);
		inObstacle = false;
	}

	void HideCurrentDebris() {
		if (currentDebris) {
			// Returns the playback speed to 1 before stopping, so the effect is not left sped up
			// for its next use.
			currentDebris.GetComponent<ParticleSystem>().playbackSpeed = 1.0f;
			currentDebris.GetComponent<ParticleSystem>().Stop();
			currentDebris = null;
		}
	}

	void ShootDebris (float direction)
	{
		// No debris for a near-motionless boy, since the aim comes from his velocity.
		if (BulletBoy.Speed.magnitude < 0.1f) {
			return;
		}
		GameObject curDebris = debris [nextDebris];
		nextDebris = (nextDebris + 1) % debris.Length;
		curDebris.GetComponent<ParticleSystem>().Stop();
		curDebris.GetComponent<ParticleSystem>().Clear();
		curDebris.GetComponent<ParticleSystem>().Play();
		curDebris.SetActive (true);
		curDebris.transform.position = BulletBoy.transform.position;
		curDebris.transform.LookAt (BulletBoy.transform.position + direction * BulletBoy.Speed);
	}

	public override void Reset ()
	{
		Enabled = false;

		StopCoroutines ();
		BulletBoy.PowerupInvincible = false;
		BulletBoy.OnEnterCannon -= HandleOnEnterCannon;
		BulletBoy.OnHitSomethingWhilePowerUpInvincible -= HandleOnHitSomethingWhilePowerUpInvincible;
		Gui2.Instance.DrillCounterView.HideAnimated();

		for (int i = 0; i < BulletBoy.Instance.Gear.DrillHelmet.Length; i++) {
			BulletBoy.Instance.Gear.DrillHelmet [i].SetActive (false);
		}
		BulletBoy.Instance.Gear.Helmet.SetActive (true);
		MainAudio.StopSound ("Drilling");

		HideCurrentDebris ();

		for (int i = 0; i < debris.Length; i++) {
			debris [i].SetActive (false);
		}

		GameTime.NormalSpeed (SlowMoPriority.DrillHead);
	}

	IEnumerator DrillCoroutine ()
	{
		float range = 0.5f;

		if (BulletBoy.Speed.magnitude > 0.1f) {
			HideCurrentDebris ();
			currentDebris = debris [nextDebris];
			nextDebris = (nextDebris + 1) % debris.Length;
			currentDebris.SetActive (true);
			currentDebris.GetComponent<ParticleSystem>().Stop ();
			currentDebris.GetComponent<ParticleSystem>().Clear ();
			currentDebris.GetComponent<ParticleSystem>().Play ();
			// The inverse of the slow-down: 1 / .25 plays the debris four times faster.
			currentDebris.GetComponent<ParticleSystem>().playbackSpeed = 1.0f / timeScale;
			currentDebris.transform.position = BulletBoy.transform.position;
			// Aims the spray back along the path he came from.
			currentDebris.transform.LookAt (BulletBoy.transform.position - BulletBoy.Speed);
		}

		FocusCamera camera = Camera.main.GetComponent<FocusCamera>();
		System.Random random = new System.Random();
		while (true) {
			// Each axis of the shake is drawn from [-0.25, 0.25) for the .5 range.
			camera.Offset = new Vector3 ((float)random.NextDouble () * range - range / 2, (float)random.NextDouble () * range - range / 2, (float)random.NextDouble () * range - range / 2);
			if (currentDebris) {
				currentDebris.transform.position = BulletBoy.transform.position;
			}
			yield return TickerWait.ForUpdate(TickerPriority.First);
		}
	}

	int remaining;
	bool deactivate;
	bool usedSinceCannon;
	int nextDebris;
	bool inObstacle;
	IEnumerator currentDrillCoroutine;
	GameObject currentDebris;
	List<Collider> currentColliders = new List<Collider>();
	/// <summary>
	/// Slow-motion ratio applied while drilling; also the divisor for debris playback speed.
	/// </summary>
	float timeScale = .25f;
}
