using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Hides an obstacle's renderers and colliders after an explosion and pushes nearby rigidbodies
/// away; a section reset or checkpoint reset shows them again.
/// </summary>
public class ExplodeObstacleTrigger : BaseMonoBehaviour
{
	public GameObject Explosion;
	public Vector3 ExplosionOffset = new Vector3(-2, 0, -1);

	private bool exploded;
	/// <summary>
	/// Renderers carrying a BakeBackup are left out, so hiding and resetting never touch them.
	/// </summary>
	private List<Renderer> renderers = new List<Renderer>();
	private List<Collider> colliders = new List<Collider>();
	
	protected override void Start()
	{
		base.Start();
		
		if (Section != null)
		{
			Section.OnReset += Reset;
		}
		
		// Obstacle OnHit explosion
		var obstacle = GetComponent<Obstacle>();
		if (obstacle != null)
		{
			// An obstacle hitting something explodes it through the same guarded routine as the
			// trigger.
			obstacle.OnHitSomething += Explode;
		}
		
		// Gather all shit
		foreach (var renderer in GetComponentsInChildren<Renderer>())
		{
			// Check for bake backup in case we are baked, we never need to worry about explosions after a bake, because we can never go back
			if (renderer.GetComponent<BakeBackup>() == null)
				renderers.Add(renderer);
		}
		foreach (var collider in GetComponentsInChildren<Collider>())
		{
			colliders.Add(collider);
		}
	}

	public override void CheckpointReset()
	{
		base.CheckpointReset();

		Reset();
	}
	
	private void Reset()
	{
		exploded = false;
		foreach (var renderer in renderers)
			renderer.enabled = true;
		foreach (var collider in colliders)
			collider.enabled = true;
	}

	public void Explode()
	{
		RunCoroutine(ExplodeRoutine());
	}

	private IEnumerator ExplodeRoutine()
	{
		// Guards against repeat hits; only Reset clears this, so one explosion plays per life of
		// the section.
		if (exploded)
			yield break;
		exploded = true;
		MainAudio.PlaySound("TankExplosion");

		if (Explosion != null)
		{
			var instance = (GameObject)Object.Instantiate(Explosion);
			instance.transform.position = transform.position + ExplosionOffset;
		}
		
		// Hiding waits a tenth of a second so the explosion effect appears before the obstacle
		// disappears.
		yield return TickerWait.ForSeconds(0.1f);
		
		// Hide everything
		foreach (var renderer in renderers)
			renderer.enabled = false;
		foreach (var collider in colliders)
			collider.enabled = false;
		
		// Push state
		var range = 10.0f;
		var force = 20.0f;

		// Find all colliders touching or inside of the given sphere.
		var overlap = Physics.OverlapSphere(transform.position, range);
		foreach (var c in overlap)
		{
			// Velocity change ignores mass, so every body within 10 units gets the same push,
			// falling off with distance.
			if (c.GetComponent<Rigidbody>())
				c.GetComponent<Rigidbody>().AddExplosionForce(force, transform.position, range, 0.0f, ForceMode.VelocityChange);
		}
	}
}
