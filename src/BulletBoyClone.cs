/*
 * A Cannoneer variant whose obstacle hits and cannon contacts are also reported to
 * PowerUpManager.Instance.MultiBB. It overrides the base collision handler without calling it, so
 * the Invincible flags and the intersecting-cannon list play no part here. Its ragdoll is a single
 * child Rigidbody: EnableRagdoll switches it to physics, and CheckpointReset switches it back.
 */
using UnityEngine;

public class BulletBoyClone : Cannoneer
{
    public GameObject RagdollPrefab;

    public bool Expired;
    public bool Waiting = true;

    public Cannon CloneCannon;

    public int Generation;

    private int ragdollLayer;
    private int bbLayer;

    private GameObject ragdoll;

    public Renderer refRenderer;

    public override void Init()
    {
        this.ragdollLayer = LayerMask.NameToLayer("RagdollBBHead");
        this.bbLayer = LayerMask.NameToLayer("BBHead");
        // An empty array, set before base.Init, makes the base loop create no spark emitters, and
        // EmitSparks then returns at once.
        this.sparks = new ParticleEmitter[0];

        base.Init();
        this.refRenderer = GetComponentInChildren<Renderer>();
    }

    public override void CheckpointReset()
    {
        base.CheckpointReset();
        this.ResetRagdoll();
    }

    public override void OnChildCollisionEnter(Collider self, Collider other)
    {
        Obstacle obstacle = other.gameObject.GetComponent<Obstacle>();

        if (obstacle)
        {
            this.HitSomething(other);
            obstacle.HitSomething();

            PowerUpManager.Instance.MultiBB.CloneHitSomething(this, other);
        }

        if (other.GetComponent<CannonCollider>())
        {
            // The Cannon component sits on the parent of the CannonCollider's transform, not on
            // the collider itself.
            Cannon cannon = other.GetComponent<CannonCollider>().transform.parent.GetComponent<Cannon>();

            PowerUpManager.Instance.MultiBB.CloneEnterCannon(this, cannon);
        }
    }

    public override void Fire(Vector3 position, Vector3 speed, Vector3 inertia, Vector3 gravity, float noGravityTime = 0)
    {
        this.PlayAnimation("Fly");
        base.Fire(position, speed, inertia, gravity, noGravityTime);
    }

    public void ResetRagdoll()
    {
        // ResetRagdoll reverses EnableRagdoll: kinematic body, trigger collider and the BBHead
        // layer.
        Rigidbody rigidbody = GetComponentInChildren<Rigidbody>();
        rigidbody.isKinematic = true;
        rigidbody.gameObject.layer = this.bbLayer;
        rigidbody.GetComponent<Collider>().isTrigger = true;
    }

    public override void EnableRagdoll()
    {
        Rigidbody rigidbody = GetComponentInChildren<Rigidbody>();

        rigidbody.gameObject.layer = this.ragdollLayer;
        rigidbody.isKinematic = false;
        rigidbody.useGravity = true;
        // The push comes from the Speed reached through this.BulletBoy, not from the clone's own
        // Speed. A speed of (20,0,0) becomes (10,0,0) plus a random vector of length 0.25.
        rigidbody.velocity = this.BulletBoy.Speed / 2 + (UnityEngine.Random.onUnitSphere / 4);
        rigidbody.GetComponent<Collider>().isTrigger = false;
    }
}
