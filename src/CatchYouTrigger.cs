using UnityEngine;

/// <summary>
/// This is the class behind the logic of the second "catch you" map in spare, which is where you get
/// the other cannoneer's help. It's old leftover level code that was thrown in this smaller class.
/// </summary>
public class CatchYouTrigger : BaseMonoBehaviour {

    public Cannon CatchCannon;
    public Cannon TargetCannon;

    void OnTriggerEnter(Collider collider) {
        if (CatchCannon == null || Cannoneer.FromCollider(collider) != BulletBoy)
            return;

        Debug.Log("Catch You Trigger");

	    // simulate player descent to stop it in the right height to target the other cannon
		float time = GameTime.FixedTime;
		// Steps through up to 4 s of predicted path and catches the player at the first point at
		// or below the catch cannon's height. If no point gets that low, nothing moves.
		for (float t = 0; t < 4; t += GameTime.FixedDelta) {
			var position = BulletBoy.trajectory.PositionAtTime(time + t);
			if (position.y <= CatchCannon.transform.position.y) {
				CatchCannon.transform.position = position;
				CatchCannon.FireGravity = Vector3.zero;

				// set rotation
				var toTarget = TargetCannon.transform.position - CatchCannon.transform.position;
				var up = Vector3.up;
				// A 90° rotation of up in the XY plane. The dot product's sign makes the angle
				// signed.
				var right = new Vector3(-up.y, up.x, up.z);
				var angle = Vector3.Angle(toTarget, up) * Mathf.Sign(Vector3.Dot(toTarget, right));
				CatchCannon.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

				break;
			}
		}
    }
}
