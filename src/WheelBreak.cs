/*
 * When a CannonWheelPhysics body hits this object, BulletBoy leaves his cannon and the broken
 * wheel is shown. The wheel is hidden and exited, BulletBoy is put into BulletBoyBrokenCannon, and
 * the camera's DefaultZ becomes 15. Reset hides the broken wheel again.
 */
using UnityEngine;

public class WheelBreak : BaseMonoBehaviour {

	public GameObject BrokenWheel;
	public Cannon BulletBoyBrokenCannon;

	public override void CheckpointReset ()
	{
		base.CheckpointReset ();
		BrokenWheel.SetActive (false);
	}

	void OnCollisionEnter (Collision collision) {
		var wheel = collision.gameObject.GetComponent<CannonWheelPhysics>();
		if (wheel) {
			// BulletBoy leaves his current cannon before entering the broken one, so he is never
			// in both.
			if (BulletBoy.CurrentCannon) {
				BulletBoy.CurrentCannon.Exit();
			}
			BrokenWheel.SetActive (true);
			wheel.gameObject.SetActive (false);
			wheel.Exit ();
			BulletBoyBrokenCannon.Enter (BulletBoy);
			Camera.main.GetComponent<FocusCamera>().DefaultZ = 15;
		}
	}
}
