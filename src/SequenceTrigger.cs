/*
 * Restarts the Target sequence from a stop whenever BulletBoy enters, and stops it on checkpoint
 * reset.
 */
using UnityEngine;

public class SequenceTrigger : BaseMonoBehaviour
{
    public Flux.FSequence Target;
	
	void OnTriggerEnter(Collider collider)
	{
		if (Cannoneer.FromCollider(collider) == BulletBoy && Target != null)
		{
			Target.Stop();
			Target.Play();
		}
	}

	public override void CheckpointReset()
	{
		base.CheckpointReset();

		if (Target != null)
			Target.Stop();
	}
}
