/*
 * Each Cannon tick sphere-casts along the object's up axis with the radius of the Ray child's
 * capsule. It then stretches that child to the nearest Obstacle, or to a fixed length if nothing
 * is hit.
 */
using UnityEngine;

public class BossRay : BaseMonoBehaviour {

	GameObject ray;
	public float distance;

	protected override void Start () {
		base.Start ();
		ray = transform.FindChild ("Ray").gameObject;
		LocalTicker.Add (TickerPriority.Cannon, Tick);
	}

	void Tick () {
		var distanceRay = new Ray (transform.position, transform.rotation * Vector3.up * 5);

		var hits = Physics.SphereCastAll (distanceRay, ray.GetComponent<CapsuleCollider> ().radius);
		// SphereCastAll hits come in no set order, so they are sorted nearest first and the first
		// Obstacle found is the closest one.
		System.Array.Sort (hits, (a, b) => a.distance.CompareTo (b.distance));
		foreach (var hit in hits) {
			if (hit.collider.GetComponent<Obstacle> () != null) {
				distance = hit.distance;
				// The Y scale and Y offset are both half the hit distance, so the child reaches
				// from the origin to the hit.
				ray.transform.localScale = new Vector3 (1, hit.distance / 2f, 1);
				ray.transform.localPosition = new Vector3 (0, hit.distance / 2f, 0);
				return;
			}
		}

		ray.transform.localScale = new Vector3 (1, 2.6f, 1);
		ray.transform.localPosition = Vector3.up * 2.6f;
	}
}
