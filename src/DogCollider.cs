/*
 * Walks up its parents to find the nearest Dog and forwards trigger events to it. Hitting an
 * EnemyObstacle kills the dog and adds a Rigidbody so the piece falls. Reset removes that
 * Rigidbody and re-enables the collider.
 */
using UnityEngine;

public class DogCollider : BaseMonoBehaviour {

	Dog dog;

	protected override void Start () {
		// The search starts at the parent, so a Dog on this same object is not found.
		for (var parent = transform.parent; parent != null; parent = parent.parent) {
			dog = parent.GetComponent<Dog>();
			if (dog) break;
		}
		base.Start ();
	}

	public override void CheckpointReset ()
	{
		base.CheckpointReset ();
		if (GetComponent<Rigidbody> ()) {
			Destroy (GetComponent<Rigidbody> ());
		}

		GetComponent<Collider> ().enabled = true;
	}

	void OnTriggerEnter (Collider other) {
		if (dog) {
			dog.OnTriggerEnter(other);
		}
	}

	void OnCollisionEnter (Collision collision) {
		if (collision.gameObject.GetComponent<EnemyObstacle>()) {
			if (dog) {
				dog.Die();
			}
			if (GetComponent<Rigidbody>() == null) {
				gameObject.AddComponent<Rigidbody>();
			}
		}
	}
}
