/*
 * Plays the parent's particle system when BulletBoy enters; logs an error instead if there is no
 * parent or the parent has no system.
 */
using UnityEngine;

public class ParticleTrigger : BaseMonoBehaviour 
{
	void OnTriggerEnter(Collider other)
	{
		if (Cannoneer.FromCollider(other) == BulletBoy)
		{
			if (transform.parent == null || transform.parent.GetComponent<ParticleSystem>() == null)
				Debug.LogError("Particle trigger should be in a parent with a particle system");
			else
				transform.parent.GetComponent<ParticleSystem>().Play();
		}
	}
}
