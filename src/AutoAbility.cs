/*
 * Hands play to an AutoBulletBoy component: Activate finds or adds that component, enables it and
 * calls GameTime.Slow(3) at highest priority. It then waits on waitForSafeCannon and calls Reset,
 * which undoes each of those steps and re-enables BBInput.
 */
using System.Collections;
using UnityEngine;

public class AutoAbility : Ability
{
	private AutoBulletBoy autoBulletBoy;

	public override string AbilityId { get { return "Auto"; } }

	/// <summary>
	/// Ends only on a tick where BulletBoy sits in a cannon that differs from the previous tick's,
	/// starts a runner section, is not auto-fire, and was entered more than duration seconds after
	/// the start. Sitting on in one cannon never satisfies the test.
	/// </summary>
	private IEnumerator waitForSafeCannon(float duration)
	{
		var startTime = GameTime.FixedTime;
		var previousCannon = (Cannon)null;
		while (true)
		{
			var cannon = this.BulletBoy.CurrentCannon;
			if (cannon != null && cannon != previousCannon && cannon.IsRunnerSectionStart &&
				!cannon.AutoFire && (GameTime.FixedTime - startTime > duration))
			{
				break;
			}
			previousCannon = cannon;
			yield return TickerWait.ForUpdate(TickerPriority.First);
		}
	}

	public override IEnumerator Activate()
	{
		autoBulletBoy = this.BulletBoy.GetComponent<AutoBulletBoy>();
		if (autoBulletBoy == null)
		{
			autoBulletBoy = this.BulletBoy.gameObject.AddComponent<AutoBulletBoy>();
		}
		autoBulletBoy.enabled = true;
		GameTime.Slow(3, SlowMoPriority.Highest);
		float duration = 5;
		yield return TickerWait.ForCoroutine(waitForSafeCannon(duration));
		Reset();
	}

	/// <summary>
	/// autoBulletBoy is assigned only in Activate, so this expects Activate to have run first.
	/// </summary>
	public override void Reset()
	{
		autoBulletBoy.enabled = false;
		autoBulletBoy.Stop();
		StopCoroutines();
		GameTime.NormalSpeed(SlowMoPriority.Highest);
		BBInput.Instance.enabled = true;
	}
}
