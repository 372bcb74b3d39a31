/*
 * Keeps its dog disabled and grounded after each reset. The first time BulletBoy enters the
 * trigger, it enables the dog with a phase that starts a fresh cycle.
 */
using UnityEngine;

public class DogTrigger : BaseMonoBehaviour {

	public Dog dog;

	bool triggered;

	public override void CheckpointReset ()
	{
		base.CheckpointReset ();
		triggered = false;
		if (dog) {
			dog.enabled = false;
			dog.ActualTransform.localPosition = Vector3.zero;
		}
	}

	void OnTriggerEnter (Collider other) {
		if (!triggered && dog != null && Cannoneer.FromCollider (other) == BulletBoy) {
			triggered = true;
			dog.enabled = true;
			// This makes (FixedTime + Delay) % Period zero at this moment. With Period 2 and
			// FixedTime 5.3, Delay is 0.7 and the sum is 6.0.
			dog.Delay = dog.Period - GameTime.FixedTime % dog.Period;
		}
	}

}
