/*
 * Holds PoliceMan in this cannon until BulletBoy is in WatchCannon, or until BulletBoy's last
 * recorded shot either came from another cannon or was not aimed up. It then waits 0.35 s and
 * fires.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class PoliceManWaitJumpUpFireScript : PoliceManFireScript
{
	public Cannon WatchCannon;

	public override IEnumerator FireWhenReady(PoliceMan policeMan)
	{
		var cannon = GetComponent<Cannon>();
		while (cannon.Cannoneer == policeMan)
		{
			// Last() needs at least one recorded shot whenever BulletBoy is not in WatchCannon.
			if (this.BulletBoy.CurrentCannon == WatchCannon || 
				policeMan.bulletBoyFires.Last().cannon != WatchCannon ||
				policeMan.bulletBoyFires.Last().rotation != Util.DirectionToQuaternion(Direction.Up))
			{
				yield return TickerWait.ForSeconds(0.35f, TickerPriority.First);
				policeMan.SetFired();
				yield break;
			}
			yield return TickerWait.ForUpdate(TickerPriority.First);
		}
	}
}
