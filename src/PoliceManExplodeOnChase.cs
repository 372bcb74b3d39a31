/*
 * Keeps this body kinematic until PoliceMan starts chasing. Half a second later, it releases the
 * body and pushes it away from PoliceMan's position with a small explosion force.
 */
using System.Collections;
using UnityEngine;

public class PoliceManExplodeOnChase : BaseMonoBehaviour
{
	PoliceMan PoliceMan;
	IEnumerator explode;

	protected override void Start()
	{
		PoliceMan = FindObjectOfType<PoliceMan>();
		base.Start();
	}

	/// <summary>
	/// Removing Tick before adding it keeps a single registration however many resets occur.
	/// Clearing explode lets the explosion happen again.
	/// </summary>
	public override void CheckpointReset()
	{
		base.CheckpointReset();
		explode = null;
		GetComponent<Rigidbody>().isKinematic = true;
		LocalTicker.Remove(Tick);
		LocalTickerAdd(TickerPriority.BulletBoy, Tick);
	}

	private void Tick()
	{
		// The explode handle stops a second Explode from starting during the half-second wait.
		if (explode == null && PoliceMan != null && PoliceMan.PoliceState == PoliceState.Chasing)
		{
			explode = RunCoroutine(Explode());
		}
	}

	private IEnumerator Explode()
	{
		yield return TickerWait.ForSeconds(0.5f, TickerPriority.First);
		// Tick is removed only after the wait; until then it starts no second Explode.
		LocalTicker.Remove(Tick);
		GetComponent<Rigidbody>().isKinematic = false;
		GetComponent<Rigidbody>().AddExplosionForce(1f, PoliceMan.transform.position, 1f);
	}
}
