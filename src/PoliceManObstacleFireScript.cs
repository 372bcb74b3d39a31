/*
 * Lets PoliceMan fire from this cannon only inside time windows of the obstacle launcher's cycle.
 * After WaitTime, it polls until an entry matches CurrentPeriod and strictly contains the time
 * since LastPeriodTime. Without a launcher, it never fires.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class PoliceManObstacleFireScript : PoliceManFireScript
{
	[Serializable]
	public class FireTime
	{
		public int Period;
		public float StarTime;
		public float EndTime;
	}

	public FireTime[]       FireTimes;
	public ObstacleLauncher ObstacleLauncher;
	public float            WaitTime = 0.3f;

	public override IEnumerator FireWhenReady(PoliceMan policeMan)
	{
		if (ObstacleLauncher == null) {
			yield break;
		}

		yield return TickerWait.ForSeconds(WaitTime, TickerPriority.First);

		var cannon = GetComponent<Cannon>();
		// Stops polling as soon as PoliceMan leaves this cannon.
		while (cannon.Cannoneer == policeMan)
		{
			// For example, a LastPeriodTime of 10 and a FixedTime of 11.2 give 1.2, which fires
			// for an entry with that Period, StarTime 1 and EndTime 1.5.
			var time = GameTime.FixedTime - ObstacleLauncher.LastPeriodTime;
			foreach (var fireTime in FireTimes)
			{
				if (fireTime.Period == ObstacleLauncher.CurrentPeriod &&
					fireTime.StarTime < time && fireTime.EndTime > time)
				{
					policeMan.SetFired();
					yield break;
				}
			}
			yield return TickerWait.ForUpdate(TickerPriority.BeforeCannon);
		}
	}
}
