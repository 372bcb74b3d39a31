/*
 * Saves the local poses of Objects at start. When this object's Cannon fires, those objects become
 * physical and are blown outward. A checkpoint reset makes them kinematic again and puts back the
 * saved poses.
 */
using System;
using UnityEngine;

public class PhysicsOnFire : BaseMonoBehaviour {

	public GameObject[] Objects = new GameObject[]{};

	Vector3[] positions;
	Quaternion[] rotations;

	protected override void Start() {
		// These arrays match Objects by index, so Objects must keep its length after Start.
		positions = new Vector3[Objects.Length];
		rotations = new Quaternion[Objects.Length];

		for (int i = 0; i < Objects.Length; i++) {
			positions [i] = Objects [i].transform.localPosition;
			rotations [i] = Objects [i].transform.localRotation;
		}

		base.Start ();
		// Without a Cannon on this object, nothing is ever released.
		var c = GetComponent<Cannon> ();
		if (c) {
			c.Fired += delegate(object sender, System.EventArgs e) {
				for (int i = 0; i < Objects.Length; i++) {
					Objects [i].GetComponent<Rigidbody> ().isKinematic = false;
					// Each object gets force 700 with radius 5, centred on its parent, so pieces
					// scatter away from their parent.
					Objects [i].GetComponent<Rigidbody> ().AddExplosionForce (700, Objects [i].transform.parent.position, 5);
				}
			};
		}
	}

	public override void CheckpointReset()
	{
		base.CheckpointReset ();
		for (int i = 0; i < Objects.Length; i++) {
			Objects [i].GetComponent<Rigidbody> ().isKinematic = true;
			Objects [i].transform.localPosition = positions [i];
			Objects [i].transform.localRotation = rotations [i];
		}
	}
}
