/*
 * Keeps the sibling Target on a rail as BulletBoy moves. Init registers Tick on the camera ticker
 * and, for rails, finds or builds a child cameraAxis trigger box. Each Tick puts Target at the
 * point of that box's bounds closest to BulletBoy, plus RailLookAhead.
 */
using UnityEngine;

public class CameraTrigger : BaseMonoBehaviour {
	public bool IsRail;
	public Vector3 RailLookAhead = Vector3.zero;

	BoxCollider axisCollider;
	Transform target;
	GameObject bulletBoy;

	public override void Init() {
		LocalTicker.Add(TickerPriority.Camera, Tick);
		if (IsRail) {
			Transform axis = transform.FindChild("cameraAxis");
			GameObject go;
			if (axis == null) {
				go = new GameObject("cameraAxis");
				axisCollider = go.AddComponent<BoxCollider>();
				go.transform.parent = transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				go.transform.localRotation = Quaternion.identity;
				axisCollider.isTrigger = true;
				Vector3 size = GetComponent<BoxCollider>().size;
				// Zero height and unit depth turn the box into a strip as wide as the parent
				// collider.
				axisCollider.size = new Vector3(size.x, 0, 1);
			} else {
				go = axis.gameObject;
				axisCollider = go.GetComponent<BoxCollider>();
			}
		}

		target = transform.parent.FindChild("Target");
		bulletBoy = GameObject.Find("BulletBoy");
	}

	public override void CheckpointReset() {

	}
	
	public void Tick() {
		if (!IsRail) {
			return;
		}

		Vector3 closest = axisCollider.ClosestPointOnBounds(bulletBoy.transform.position);
		target.position = closest + RailLookAhead;
	}

}
