/*
 * Once something enters the cannon, it polls each tick. It fires when the cannon holds BulletBoy
 * and points at 90 degrees, or holds PoliceMan and points at 45 degrees, within 1 degree either
 * way. The loop keeps going after a shot and ends only when the cannon is empty.
 */
using System.Collections;
using UnityEngine;

public class PoliceManCityCrazyCannon : BaseMonoBehaviour
{
	private Cannon cannon;

	protected override void Start()
	{
		cannon = GetComponent<Cannon>();
		cannon.OnEnter += () => RunCoroutine(Fire());
	}

	private IEnumerator Fire()
	{
		while (true)
		{
			cannon.StopCoroutines();
			var cannonDir = cannon.Rotation.LogicAtTime(GameTime.FixedTime);
			if (cannon.Cannoneer == null)
			{
				break;
			}
			if (cannon.Cannoneer is BulletBoy && Quaternion.Angle(cannonDir, Util.AngleToQuaternion(90)) < 1)
			{
				cannon.Fire();
			}
			else if (cannon.Cannoneer is PoliceMan && Quaternion.Angle(cannonDir, Util.AngleToQuaternion(45)) < 1)
			{
				cannon.Fire();
			}
			yield return TickerWait.ForUpdate(TickerPriority.First);
		}
	}
}
