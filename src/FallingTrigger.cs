/*
 * Drops Target when BulletBoy enters this trigger, by making its rigidbody dynamic and applying
 * Force as an impulse. The starting pose, recorded at Start, is restored on a checkpoint reset.
 */
using UnityEngine;

public class FallingTrigger : BaseMonoBehaviour {
    public GameObject Target;
    public Vector3 Force;

    Vector3 targetPosition;
    Quaternion targetRotation;

    protected override void Start() {
        // The pose is recorded before base.Start, while Target is still untouched.
        targetPosition = Target.transform.position;
        targetRotation = Target.transform.rotation;
        base.Start();
    }

    public override void CheckpointReset() {
        base.CheckpointReset();
        // The rigidbody is made kinematic again first, so physics does not move the restored pose.
        Target.GetComponent<Rigidbody>().isKinematic    = true;
        Target.transform.position                       = targetPosition;
        Target.transform.rotation                       = targetRotation;
    }

    void OnTriggerEnter(Collider other) {
        if (Cannoneer.FromCollider(other) == BulletBoy) {
            Target.GetComponent<Rigidbody>().isKinematic = false;
            Target.GetComponent<Rigidbody>().WakeUp();
            Target.GetComponent<Rigidbody>().AddForce(Force, ForceMode.Impulse);
        }
    }
}
