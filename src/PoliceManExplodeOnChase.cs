using System.Collections;
using UnityEngine;

/// <summary>
/// A kinematic body that is blown loose 0.5 s after the chase starts.
/// </summary>
public class PoliceManExplodeOnChase : BaseMonoBehaviour
{
	PoliceMan PoliceMan;

	protected override void Start()
	{
		PoliceMan = FindObjectOfType<PoliceMan>();
		base.Start();
	}

	public override void CheckpointReset()
	{
		base.CheckpointReset();
		GetComponent<Rigidbody>().isKinematic = true;
		// Removing before adding keeps repeated resets from registering Tick twice.
		LocalTicker.Remove(Tick);
		LocalTickerAdd(TickerPriority.BulletBoy, Tick);
	}

	private void Tick()
	{
		if (PoliceMan != null && PoliceMan.PoliceState == PoliceState.Chasing)
		{
			RunCoroutine(Explode());
		}
	}

	private IEnumerator Explode()
	{
		yield return TickerWait.ForSeconds(0.5f, TickerPriority.First);
		// Tick is removed only after the wait, so each tick of that half second starts another
		// Explode.
		LocalTicker.Remove(Tick);
		GetComponent<Rigidbody>().isKinematic = false;
		GetComponent<Rigidbody>().AddExplosionForce(1f, PoliceMan.transform.position, 1f);
	}
}
