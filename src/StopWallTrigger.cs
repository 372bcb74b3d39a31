/*
 * While BulletBoy is inside, calls StopMoving on the Runner's Wall every update until BulletBoy
 * exits, dies or falls. Entering starts the loop only when a Runner exists and has a Wall.
 */
using UnityEngine;
using System.Collections;

public class StopWallTrigger : BaseMonoBehaviour
{
	IEnumerator stopWallCoroutine;
	
	void OnTriggerEnter(Collider collider)
	{
		if (Cannoneer.FromCollider(collider) == global::BulletBoy.Instance)
		{
			if (Runner.HasInstance())
			{
				if (Runner.Instance.Wall != null)
				{
					RunCoroutine(stopWallCoroutine = StopWallCoroutine());
				}
			}
		}
	}
	
	void OnTriggerExit(Collider collider)
	{
		// Only the player leaving halts the coroutine.
		if (Cannoneer.FromCollider(collider) == global::BulletBoy.Instance)
		{
			HaltCoroutine(stopWallCoroutine);
			stopWallCoroutine = null;
		}
	}
	
	IEnumerator StopWallCoroutine()
	{
		while (BulletBoy.State != CannoneerState.Dying && BulletBoy.State != CannoneerState.Falling)
		{
			Runner.Instance.Wall.StopMoving();
			yield return TickerWait.ForUpdate();
		}
	}
}
