/*
 * Turns on obstacle bouncing and powerup invincibility, then counts down a per-helmet budget of
 * bounces taken from the boy's bounce events, at most one per cannon flight. Activate subscribes
 * the handlers and keeps running until the budget is spent and the boy is sitting in a cannon.
 * Reset undoes the flags, handlers, counter view and helmet objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BounceAbility : Ability
{

	private int remainingBounces;
	private bool usedSinceCannon;

	public override string AbilityId
	{
		get { return "Bounce"; }
	}

	protected override void Start ()
	{
		HideBulletBoy = false;
		base.Start ();
	}

	public override IEnumerator Activate ()
	{
		remainingBounces = GameVars.BouncesPerHelmet;
		Enabled = true;
		BulletBoy.BounceOnObstacles = true;
		BulletBoy.PowerupInvincible = true;
		// Removing before adding keeps a single subscription if Activate runs again.
		BulletBoy.OnBounce -= HandleOnBounce;
		BulletBoy.OnBounce += HandleOnBounce;
		BulletBoy.OnEnterCannon -= HandleOnEnterCannon;
		BulletBoy.OnEnterCannon += HandleOnEnterCannon;
		Gui2.Instance.BounceCounterView.ShowAnimated();

		if (BulletBoy.CurrentCannon != null) {
			BulletBoy.CurrentCannon.Enter (BulletBoy);
		}

		BulletBoy.Instance.Gear.BounceHelmet [0].SetActive (true);

		while (remainingBounces > 0 || BulletBoy.Instance.CurrentCannon == null) {
				yield return TickerWait.ForUpdate (TickerPriority.First);
		}
	}

	void HandleOnEnterCannon (Cannon cannon)
	{
		usedSinceCannon = false;
	}

	void HandleOnBounce (Cannoneer cannoneer, Bouncer bouncer)
	{
		// Bounces reported with a bouncer, and repeats before the next cannon entry, cost nothing.
		if (bouncer != null || usedSinceCannon) {
			return;
		}

		usedSinceCannon = true;
		remainingBounces--;
		// Shows the used fraction: with 3 per helmet, the first counted bounce leaves 2 and sets 1
		// - 2/3 ≈ 0.33.
		Gui2.Instance.BounceCounterView.SetCounter (1f - remainingBounces * 1f / GameVars.BouncesPerHelmet);
		Gui2.Instance.BounceCounterView.Play ("Count");
		ChooseHelmet (BulletBoy.Gear.BounceHelmet, remainingBounces, GameVars.BouncesPerHelmet, 1);
	}

	public override void Reset ()
	{
		Enabled = false;
		StopCoroutines ();
		BulletBoy.BounceOnObstacles = false;
		BulletBoy.PowerupInvincible = false;
		BulletBoy.OnEnterCannon -= HandleOnEnterCannon;
		BulletBoy.OnBounce -= HandleOnBounce;
		Gui2.Instance.BounceCounterView.HideAnimated();

		for (int i = 0; i < BulletBoy.Gear.BounceHelmet.Length; i++) {
			BulletBoy.Gear.BounceHelmet [i].SetActive (false);
		}

	}
}
