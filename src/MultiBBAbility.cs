/*
 * Splits each cannon shot into a volley of clones while the real boy, hidden and invincible, rides
 * along with the first live clone. Every fire spawns a numbered generation of clones that the
 * cannon launches one by one. Clones expire on falling below the sections or hitting something,
 * and are destroyed once off screen. When a live clone enters a new cannon, the boy takes over its
 * trajectory and clone mode ends; if clone mode runs out of live clones, the boy dies.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class MultiBBAbility : Ability
{

	public static string IdStatic = "MultiBB";

	public override string AbilityId
	{
		get { return MultiBBAbility.IdStatic; }
	}

	List<BulletBoyClone> clones = new List<BulletBoyClone>();
	BulletBoyClone nextClone;
	int cloneGeneration;
	bool cloneMode;

	public GameObject BBClonePrefab;
	public int MultiBBCount = 4;
	public float MultiBBDelay = .1f;
	System.Random random = new System.Random();

	public override IEnumerator Activate ()
	{
		BulletBoy.Instance.OnFire -= HandleOnFire;
		BulletBoy.Instance.OnFire += HandleOnFire;


		while (true) {
			// The index only advances when no clone was destroyed, since DestroyClone removes the
			// current entry from the list.
			for (int i = 0; i < clones.Count; ) {
				if (SingletonMonoBehaviour<Runner>.Instance.IsBelowSections (clones [i])) {
					clones [i].Expired = true;
					UpdateNextClone ();
					if (nextClone == null && cloneMode) {
						BulletBoy.DieFalling ("falling");
					}
				}

				if (clones [i].Expired) {
					bool visible = false;
					// The loop leaves visible true if any renderer is on screen; a clone with no
					// renderers counts as invisible.
					foreach(var renderer in clones[i].GetComponentsInChildren<Renderer>()) {
						visible = renderer.isVisible;
						if (visible)
							break;
					}
					if ( ! visible )
					{
						DestroyClone(clones [i]);
						continue;
					}
				}
				i++;
			}

			UpdateNextClone ();

			// Each frame the boy is set Controlled and copied onto the first live clone, so he
			// follows it.
			if (nextClone != null) {
				BulletBoy.Instance.PowerupInvincible = true;
				BulletBoy.State = CannoneerState.Controlled;
				BulletBoy.transform.position = nextClone.transform.position;
				BulletBoy.transform.rotation = nextClone.transform.rotation;
			}

			yield return TickerWait.ForUpdate (TickerPriority.AfterBulletBoy);
		}
	}

	public override void Reset ()
	{
		base.Reset ();
		BulletBoy.Instance.OnFire -= HandleOnFire;
		BulletBoy.Instance.PowerupInvincible = false;
	}

	void UpdateNextClone ()
	{
		nextClone = null;
		for (int i = 0; i < clones.Count; i++) {
			if (!clones [i].Expired) {
				nextClone = clones [i];
				break;
			}
		}
	}

	void HandleOnFire ()
	{
		RunCoroutine (MultiBBFire ());
	}

	public void CloneEnterCannon (BulletBoyClone clone, Cannon cannon)
	{
		// Ignores clones still queued for launch and clones touching their own launch cannon.
		if (clone.Waiting || clone.CloneCannon == cannon) {
			return;
		}

		// Clearing cloneMode before DestroyClone keeps that call from killing the boy as he takes
		// over this clone's trajectory by swapping them.
		if (cloneMode && !clone.Expired) {
			cloneMode = false;
			BulletBoy.transform.FindChild ("BB").gameObject.SetActive (true);
			ProjectileTrajectory traj = BulletBoy.trajectory;
			BulletBoy.trajectory = clone.trajectory;
			clone.trajectory = traj;
			cannon.Enter (BulletBoy);
		}

		int generation = clone.Generation;

		DestroyClone (clone);

		// Expires this generation and every earlier one, so older volleys stop steering the boy.
		for (int i = 0; i < clones.Count; i++) {
			if (clones [i].Generation <= generation) {
				clones [i].Expired = true;
			}
		}
	}

	public void CloneHitSomething (BulletBoyClone clone, Collider other)
	{
		clone.Expired = true;
		UpdateNextClone ();
		if (nextClone == null && cloneMode && BulletBoy.State != CannoneerState.Dying && BulletBoy.State != CannoneerState.Falling) {
			BulletBoy.PowerupInvincible = false;
			BulletBoy.HitSomething (other, null, "hitSomething");
		}
	}

	void DestroyClone (BulletBoyClone clone)
	{
		GameObject.Destroy (clone.gameObject);
		clones.Remove (clone);
		UpdateNextClone ();
		if (nextClone == null && cloneMode) {
			BulletBoy.PowerupInvincible = false;
			BulletBoy.Die("MultiBB", 0);
		}
	}

	IEnumerator MultiBBFire() {
		Cannon cannon = BulletBoy.LastCannon;
		// Post-increment: the first volley is generation 0, the next 1, and so on.
		int thisGeneration = cloneGeneration++;
		for (int i = 0; i < MultiBBCount; i++) {
			var go = GameObject.Instantiate(BBClonePrefab);
			go.transform.parent = BulletBoy.transform.parent;
			BulletBoyClone clone = go.GetComponent<BulletBoyClone>();
			clone.transform.localRotation = cannon.ActualRigidbody.rotation;
			clone.transform.position = cannon.ActualRigidbody.position + clone.transform.localRotation * (Vector3.up * cannon.CannoneerOffset);
			clone.name = "BulletBoyClone-" + thisGeneration + "." + i;
			clone.Generation = thisGeneration;
			clone.Waiting = true;
			clone.CloneCannon = cannon;
			clones.Add (clone);
		}
		cloneMode = true;
		BulletBoy.transform.FindChild("BB").gameObject.SetActive(false);

		// Waits one frame after spawning before the first launch.
		yield return TickerWait.ForUpdate (TickerPriority.First);

		bool firstClone = true;
		while (true) {
			BulletBoyClone clone = null;
			for (int i = 0; i < clones.Count; i++) {
				if (clones [i].Generation == thisGeneration) {
					if (clones [i].Waiting) {
						clone = clones [i];
						break;
					}
				}
			}
			if (clone == null) {
				break;
			}

			// Each pass loads the first still-waiting clone of this volley and fires it; clones
			// after the first get the cannon tilted by (NextDouble - .5) * 10, between -5 and 5,
			// and the saved rotation is put back after Fire.
			cannon.Enter(clone);

			// Capture original rotation
			Quaternion rotation = cannon.transform.rotation;

			// Introduce randomness
			if ( ! firstClone )
				cannon.transform.rotation = Util.AngleToQuaternion((float)(random.NextDouble() - .5) * 10) * rotation;
			firstClone = false;

			cannon.Fire ();

			// Replace original rotation (not calculated from actual angle so that no rounding error accumulate)
			cannon.transform.rotation = rotation;

			// Clearing Waiting lets CloneEnterCannon react to this clone from now on.
			clone.Waiting = false;
			UpdateNextClone ();

			yield return TickerWait.ForSeconds (MultiBBDelay);
		}
	}
}
