/*
 * Starts an animation when Cannoneer.FromCollider maps an entering collider to BulletBoy, or when
 * Trigger is called directly, and on checkpoint reset rewinds Target to a chosen reset clip.
 */
using UnityEngine;

public class AnimationTrigger : BaseMonoBehaviour
{
    public Animation Target;
    public string TargetAnimation;
    public string ResetAnimation;

    void OnTriggerEnter(Collider collider)
    {
        if (Cannoneer.FromCollider(collider) == BulletBoy)
        {
            Trigger();
        }
    }

    public void Trigger()
    {
        if (Target == null)
            return;
        if (!string.IsNullOrEmpty(TargetAnimation))
        {
			Target.Play (TargetAnimation);
        }
        else
        {
            Target.Play();
        }
    }


    public override void CheckpointReset()
    {
        base.CheckpointReset();
        if (!string.IsNullOrEmpty(ResetAnimation))
        {
            // Sampling time 0 writes the reset clip's first pose onto the object at once, and Play
            // then runs the clip from there.
            Target.GetClip(ResetAnimation).SampleAnimation(Target.gameObject, 0);
            Target.Play(ResetAnimation);
        }
    }
}
