/*
 * When PoliceMan enters this trigger, it is made to hit this collider, the explosion clip plays
 * and the Explosion prefab is spawned. A tenth of a second later, every renderer and collider
 * under DisappearAfterExplosion is switched off, and CheckpointReset switches them all back on.
 */
using System.Collections;
using UnityEngine;

public class PoliceManCityExplosionTrigger : BaseMonoBehaviour
{
	public GameObject Explosion;
	public GameObject[] DisappearAfterExplosion;
	public AudioClip ExplosionClip;

	protected override void Start()
	{
		base.Start();
	}

	void OnTriggerEnter(Collider other)
	{
		PoliceMan policeMan = Cannoneer.FromCollider(other) as PoliceMan;
		if (policeMan != null)
		{
			RunCoroutine(Explode(policeMan));
		}
	}

	private IEnumerator Explode(PoliceMan policeMan)
	{
		if (policeMan != null)
		{
			// Passing this trigger's own collider ends the chase through PoliceMan.HitSomething,
			// unless this object carries an Obstacle component, which that method ignores.
			policeMan.HitSomething(GetComponent<Collider>());
		}
		AudioSource.PlayClipAtPoint(ExplosionClip, Vector3.zero);
		if (Explosion != null)
		{
			// Spawned without a position, so it appears wherever the prefab itself is placed.
			Instantiate(Explosion);
		}
		yield return TickerWait.ForSeconds(0.1f, TickerPriority.First);
		if (DisappearAfterExplosion != null)
		{
			foreach (var go in DisappearAfterExplosion)
			{
				if (go == null)
				{
					continue;
				}
				foreach (var renderer in go.GetComponentsInChildren<Renderer>())
				{
					if (renderer != null)
					{
						renderer.enabled = false;
					}
				}
				foreach (var collider in go.GetComponentsInChildren<Collider>())
				{
					if (collider != null)
					{
						collider.enabled = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Turns on every renderer and collider under the listed objects, not only the ones Explode
	/// switched off.
	/// </summary>
	public override void CheckpointReset()
	{
		base.CheckpointReset();
		if (DisappearAfterExplosion != null)
		{
			foreach (var go in DisappearAfterExplosion)
			{
				if (go == null)
				{
					continue;
				}
				foreach (var renderer in go.GetComponentsInChildren<Renderer>())
				{
					if (renderer != null)
					{
						renderer.enabled = true;
					}
				}
				foreach (var collider in go.GetComponentsInChildren<Collider>())
				{
					if (collider != null)
					{
						collider.enabled = true;
					}
				}
			}
		}
	}
}
