/*
 * Sets an absolute rotation from game time on each BeforeCannon tick, on the Rigidbody when there
 * is one and on the transform otherwise.
 */
using UnityEngine;
using DevTools;

public class Rotation : BaseMonoBehaviour {
	public float Offset;
	public RotationDirection direction = RotationDirection.Anticlockwise;
	public float Speed = 1;

	protected override void Start()
	{
		base.Start();
		if (GetComponent<Rigidbody>() != null)
			LocalTickerAdd(TickerPriority.BeforeCannon, RigidbodyTick);
		else
			LocalTickerAdd(TickerPriority.BeforeCannon, Tick);
	}
	
	public void Tick()
	{
		// The angle in degrees is -Speed × (time + Offset) × direction, converted from radians by
		// / π × 180; Speed 1 at time π/2 gives -90 × direction degrees, and Offset shifts the
		// phase.
		transform.localRotation = Util.AngleToQuaternion(-Speed * (GameTime.FixedTime + Offset) * (int)direction / Mathf.PI * 180);
	}

	public void RigidbodyTick()
	{
		GetComponent<Rigidbody>().rotation = Util.AngleToQuaternion(-Speed * (GameTime.FixedTime + Offset) * (int)direction / Mathf.PI * 180);
		
	}
}
