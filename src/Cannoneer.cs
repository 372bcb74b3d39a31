/*
 * Flies a cannon-launched character along a ProjectileTrajectory and handles its bounces, sparks,
 * cannon entry and death. Init registers Tick with SceneTicker. While the state is Flying or
 * Falling, Tick samples the trajectory at GameTime.FixedTime, moves the transform and then runs
 * SolveBounces, which sphere-casts along the velocity and restarts the trajectory through Fire
 * when a bouncer is hit. Child CannoneerCollider triggers call OnChildCollisionEnter and
 * OnChildCollisionExit, which kill on obstacles and track overlapping cannons. RunTrajectory is a
 * static stepper that moves a given object along a trajectory and recurses on each bounce,
 * reporting progress through callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * The main class moving through levels, shared between bullet boy and his clones.
 */
public class Cannoneer : BaseMonoBehaviour
{
    public static float MinimumObstacleAngle = 130;

    public bool BounceOnObstacles = false;
    /// <summary>
    /// Raised once per bounce in SolveBounces and reset to 0 in EnteredCannon. It gates return
    /// bounces and, at 30 or more, ends power-up invincibility.
    /// </summary>
    private int bounceCount = 0;

    public bool Invincible = false;
    public bool PowerupInvincible = false;

    public float HitSomethingDieDelay = 1.5f;

    /// <summary>
    /// Seconds of flight without a bounce, counted as ticks times GameTime.FixedDelta, before Tick
    /// starts a fall.
    /// </summary>
    public float FallTimeout = 10;

    public float MaxRotationSpeed = 20;

    /// <summary>
    /// Added to the launch speed in Fire and taken off again in Orientation, so the body points
    /// along its own launch velocity.
    /// </summary>
    protected Vector3 inertia;

    protected ParticleEmitter[] sparks = new ParticleEmitter[2];

    /// <summary>
    /// At ShotFrames no blend is applied. SolveBounces sets it to 2, so the next three reads of
    /// Orientation blend at 2/5, 3/5 and 4/5 from the old speed to the new one.
    /// </summary>
    private int bounceFrame = ShotFrames;
    const int ShotFrames = 5;

    protected Animation innerAnimation;

    private CannoneerState _state = CannoneerState.Initializing;

    /// <summary>
    /// Spin in degrees around the local up axis, added to every tick and reset to 0 by Fire.
    /// </summary>
    public float flyRotation = 0;

    /// <summary>
    /// When set, overrides the velocity-based Orientation with a fixed up direction; CedeControl
    /// clears it.
    /// </summary>
    public Vector3? FixedOrientation;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1808:AvoidCallsThatBoxValueTypes")]
    public event System.Action<Cannoneer, Bouncer> OnBounce;

    public event System.Action<Cannon> OnEnterCannon;

    public event System.Action<Collider> OnHitSomethingWhilePowerUpInvincible;

    [HideInInspector]
    public ProjectileTrajectory trajectory;

    /**
     * Hack to have as the current cannon is set to null when the character hits the wall.
     */
    [HideInInspector]
    public Cannon CurrentCannon = null;
    [HideInInspector]
    public Cannon LastCannon;

    public CannoneerState State
    {
        get
        {
            return this._state;
        }
        set
        {
            this._state = value;
        }
    }

    public bool IsDying
    {
        get
        {
            return (this.State == CannoneerState.Falling || this.State == CannoneerState.Dying);
        }
    }

    [HideInInspector]
    public Vector3 Speed;

    public GameObject HitEffect;

    private int nextSparks = 0;
    private int ticksFalling = 0;

    [HideInInspector]
    public virtual bool Fired
    {
        get
        {
            return false;
        }
    }

    private Vector3 bounceFrom;

    public virtual float DefaultRotationSpeed
    {
        get
        {
            return 20f;
        }
    }

    [HideInInspector]
    public Quaternion Orientation
    {
        get
        {
            if (this.FixedOrientation.HasValue)
            {
                return Quaternion.FromToRotation(Vector3.up, this.FixedOrientation.Value);
            }

            // Inertia is removed so the body faces its own launch direction, not the combined
            // motion.
            Vector3 real_speed = this.trajectory.speed - this.inertia;

            // Reading the property advances bounceFrame, so every read, not only the one in Tick,
            // moves the blend forward.
            if (this.bounceFrame < ShotFrames)
            {
                return Quaternion.Slerp(Quaternion.FromToRotation(Vector3.up, this.bounceFrom), Quaternion.FromToRotation(Vector3.up, real_speed), this.bounceFrame++ * 1.0f / ShotFrames);
            }
            else
            {
                return Quaternion.FromToRotation(Vector3.up, real_speed);
            }
        }
    }

    // Other layers
    LayerMask bounceLayer;
    LayerMask obstaclesLayer;

    public override void Init()
    {
        base.Init();

        // The trajectory starts at rest at the current position, so Orientation and Tick have a
        // trajectory before the first Fire.
        this.trajectory = new ProjectileTrajectory()
        {
            position = this.transform.position,
            startPosition = this.transform.position
        };

        SceneTicker.Add(TickerPriority.BulletBoy, this.Tick);

        // Layer indices are turned into single-bit masks for the sphere casts in
        // CheckCollisionForward.
        this.bounceLayer = 1 << LayerMask.NameToLayer("Bounce");
        this.obstaclesLayer = 1 << LayerMask.NameToLayer("Obstacles");
        this.innerAnimation = this.GetComponentInChildren<Animation>();

        // On slow devices the spark slots stay empty; EmitSparks checks IsSlowDevice too, so they
        // are never used.
        if (!Performance.IsSlowDevice)
        {
            for (int i = 0; i < this.sparks.Length; i++)
            {
                this.sparks[i] = ((GameObject)Instantiate(Resources.Load("HelmetSparks"))).GetComponent<ParticleEmitter>();
            }
        }
    }

    protected override void OnDestroy()
    {
        if (SceneTicker != null)
        {
            SceneTicker.Remove(this.Tick);
        }

        base.OnDestroy();
    }

    public void PlayAnimation(string name)
    {
        GameObjectExtension.PlayAnimation(this, name, this.innerAnimation);
    }

    /**
     * Main ticking method. Resoltion must be done here or we might get 
     * collision leak (due to the bouncers being solved in the fixed update
     * but character position being updated in the late update)
     */
    protected virtual void Tick()
    {
        // Only Flying and Falling move the character; all other states leave the transform to
        // other code.
        if (this.State == CannoneerState.Flying || this.State == CannoneerState.Falling)
        {
            this.trajectory.SetTime(GameTime.FixedTime);
            this.transform.position = this.trajectory.position;
            this.Speed = this.trajectory.speed;

            this.SolveBounces();

            this.DoSparks();

            // Adds MaxRotationSpeed degrees per tick, scaled down below speed 20. At speed 10,
            // MaxRotationSpeed 20 and timeScale 1, it adds 10 degrees.
            this.flyRotation += Time.timeScale * this.MaxRotationSpeed * Mathf.Min(1, this.trajectory.speed.magnitude / 20);
            this.transform.localRotation = this.Orientation * Quaternion.AngleAxis(this.flyRotation, Vector3.up);

            ++this.ticksFalling;
            // With FixedDelta 0.02 and FallTimeout 10, this fires after about 500 ticks. The
            // Flying check makes Die("fallTimeout") run once, since the state then becomes
            // Falling.
            if (this.ticksFalling * GameTime.FixedDelta > this.FallTimeout && this.State == CannoneerState.Flying)
            {
                this.State = CannoneerState.Falling;
                this.Die("fallTimeout", 0);
            }
        }
        else
        {
            // The counter restarts whenever the character is not in flight, for example while
            // inside a cannon.
            this.ticksFalling = 0;
        }
    }

    /**
     * Runs a trajectory, keeps track of bounce and character rotation, raycasting with surfaces
     * and obstacles and saving a backup of the trajectory in case we need to resume the simulation
     * during a later advance.
     */
    public static float RunTrajectory(
        GameObject cannoneer, ProjectileTrajectory trajectory, float maxTime, int maxBounces, int bounceCount, bool bounceOnObstacles,
        System.Action<Vector3, Vector3> onAdvance = null,
        System.Action<Vector3, Vector3> onBouncer = null,
        System.Action<Vector3> onObstacle = null,
        System.Action onOther = null
    )
    {
        // A run with no bounces left reports 0 remaining time, without moving anything.
        if (maxBounces <= 0)
        {
            return 0;
        }

        // The first onAdvance segment therefore begins at the launch point.
        Vector3 previousPos = trajectory.startPosition;

        float currentTime = 0;
        for (; currentTime < maxTime; currentTime += GameTime.FixedDelta)
        {
            // Local time starts at 0 and is offset by trajectory.startTime, so a trajectory that
            // was restarted on a bounce is sampled from its own start.
            trajectory.SetTime(currentTime + trajectory.startTime);

            if (onAdvance != null) {
                onAdvance(previousPos, trajectory.position);
            }

            // The real transform is moved because CheckCollisionAtSpeed casts from
            // transform.position; callers must restore the object afterwards.
            cannoneer.transform.position = trajectory.position;
            cannoneer.transform.rotation = Quaternion.FromToRotation(Vector3.up, trajectory.speed);

            RaycastHit hitInfo;
            Vector3 hitPosition;
            // The cast here passes no includeObstacles flag, so only the Bounce layer mask is
            // used.
            if (cannoneer.GetComponent<Cannoneer>().CheckCollisionAtSpeed(trajectory.speed, out hitInfo, out hitPosition))
            {
                bool bounce = false;
                bool shouldReturn = false;
                bool yAxisBounce = false;
                Vector3 absoluteNormal = Vector3.zero;
                float efficiency = 1;
                float maxSpeed = 0;

                Obstacle obstacle = hitInfo.collider.GetComponent<Obstacle>();

                if (Bouncer.GetBouncer(hitInfo.collider.gameObject))
                {
                    Bouncer bouncer = Bouncer.GetBouncer(hitInfo.collider.gameObject);

                    bounce = true;
                    shouldReturn = bouncer.Return;
                    yAxisBounce = bouncer.YAxisBounce;
                    efficiency = bouncer.Efficiency;
                    maxSpeed = bouncer.MaxSpeed;
                    absoluteNormal = bouncer.AbsoluteBounceDirection;

                    // The bouncer is triggered during the simulated run as well.
                    bouncer.Trigger();
                }
                else if (bounceOnObstacles && Obstacle.IsObstacle(hitInfo.collider.gameObject))
                {
                    bounce = true;
                    // An obstacle sends the character straight back only on the first bounce,
                    // within 0.4 s of local time, and when the obstacle does not set
                    // NeverReturnBounce.
                    shouldReturn = bounceCount == 0 && currentTime < 0.4f && !obstacle.NeverReturnBounce;
                }

                if (bounce)
                {
                    Vector3 normal = hitInfo.normal;
                    // The normal is flattened onto the XY plane; one pointing purely along z
                    // becomes zero and falls back to reversing the speed below.
                    normal.z = 0;
                    normal.Normalize();

                    if (shouldReturn || normal == Vector3.zero)
                    {
                        normal = -trajectory.speed.normalized;
                    }
                    else if (yAxisBounce)
                    {
                        // Y-axis bouncers use the collider's own up axis, turned to face against
                        // the motion.
                        normal = hitInfo.collider.transform.TransformDirection(Vector3.up);
                        if (Vector3.Dot(normal, trajectory.speed) > 0)
                        {
                            normal = -normal;
                        }
                    }

                    hitPosition.z = trajectory.position.z;

                    normal.z = 0;

                    // A non-zero AbsoluteBounceDirection replaces the reflection entirely, but
                    // MaxSpeed and Efficiency still apply.
                    Vector3 bounce_direction = absoluteNormal;

                    if (bounce_direction == Vector3.zero)
                    {
                        // Reflects the speed at the simulated time of the hit.
                        bounce_direction = Vector3.Reflect(trajectory.SpeedAtTime(currentTime + trajectory.startTime), -normal);
                    }

                    // The clamp runs before the efficiency scale: a reflected speed of 30 with
                    // MaxSpeed 25 becomes 25, then 20 at Efficiency 0.8.
                    if (maxSpeed != 0 && maxSpeed < bounce_direction.magnitude)
                    {
                        bounce_direction = bounce_direction.normalized * maxSpeed;
                    }

                    if (efficiency < 1)
                    {
                        bounce_direction *= efficiency;
                    }

                    trajectory.Start(hitPosition, bounce_direction, Vector3.down * 0.3f, 0);

                    if (onBouncer != null)
                    {
                        onBouncer(hitInfo.point, normal);
                    }

                    // The recursion continues with the time left and one bounce fewer; its
                    // remainder becomes this call's result.
                    return RunTrajectory(cannoneer, trajectory, maxTime - currentTime, maxBounces - 1, bounceCount + 1, bounceOnObstacles, onAdvance, onBouncer, onObstacle, onOther);
                }
                else if (obstacle)
                {
                    if (onObstacle != null)
                    {
                        onObstacle(hitInfo.point);
                    }

                    // An obstacle ends the run and reports the simulated time not yet used.
                    return maxTime - currentTime;
                }
                else
                {
                    if (onOther != null)
                    {
                        // Hits on anything else only notify the caller; stepping continues and may
                        // notify again on later steps.
                        onOther();
                    }
                }
            }

            previousPos = trajectory.position;
        }

        // When the loop runs out, the last step's time is subtracted: maxTime 1 with FixedDelta
        // 0.02 ends after the step at 0.98 and returns about 0.02.
        return maxTime - (currentTime - GameTime.FixedDelta);
    }

    /**
     * Runs a raycast along the projectile speed, if something is hit excluding the current cannoneer's own collider,
     * then that thing is a bounce or an obstacle to bounce on.
     */
    private void SolveBounces()
    {
        // At most two bounces are resolved in one tick.
        int maxBounces = 2;

        for (int i = 0; i < maxBounces; ++i)
        {
            RaycastHit hitInfo;
            Vector3 hitPosition;

            bool somethingHit = false;
            // Obstacles join the cast only when BounceOnObstacles is set.
            if (this.CheckCollisionAtSpeed(this.Speed, out hitInfo, out hitPosition, this.BounceOnObstacles))
            {
                bool shouldReturn = false;
                bool yAxisBounce = false;
                Vector3 absoluteNormal = Vector3.zero;
                float efficiency = 1;
                float maxSpeed = 0;

                Bouncer bouncer = Bouncer.GetBouncer(hitInfo.collider.gameObject);

                if (bouncer)
                {
                    somethingHit = true;
                    shouldReturn = bouncer.Return;
                    yAxisBounce = bouncer.YAxisBounce;
                    efficiency = bouncer.Efficiency;
                    maxSpeed = bouncer.MaxSpeed;
                    absoluteNormal = bouncer.AbsoluteBounceDirection;

                    bouncer.Trigger();
                }
                else if (this.BounceOnObstacles && Obstacle.IsObstacle(hitInfo.collider.gameObject))
                {
                    somethingHit = true;

                    Obstacle obstacle = hitInfo.collider.GetComponent<Obstacle>();

                    shouldReturn = this.bounceCount == 0 &&
                        (GameTime.FixedTime - this.trajectory.startTime) < 0.4f &&
                        !obstacle.NeverReturnBounce;
                }

                if (somethingHit)
                {
                    ++this.bounceCount;

                    this.bounceFrom = this.Speed;
                    // Starts the Orientation blend from the pre-bounce speed at frame 2.
                    this.bounceFrame = ShotFrames - 3;

                    Vector3 normal = hitInfo.normal;
                    normal.z = 0;
                    normal.Normalize();

                    if (shouldReturn || normal == Vector3.zero)
                    {
                        normal = -this.trajectory.speed.normalized;
                    }
                    else if (yAxisBounce)
                    {
                        normal = hitInfo.collider.transform.TransformDirection(Vector3.up);
                        if (Vector3.Dot(normal, this.trajectory.speed) > 0)
                        {
                            normal = -normal;
                        }
                    }

                    hitPosition.z = this.trajectory.position.z;

                    normal.z = 0;

                    Vector3 bounceDirection = absoluteNormal;

                    if (bounceDirection == Vector3.zero)
                    {
                        // The speed is reflected as it is at the current fixed time.
                        bounceDirection = Vector3.Reflect(this.trajectory.SpeedAtTime(GameTime.FixedTime), -normal);
                    }

                    if (maxSpeed != 0 && maxSpeed < bounceDirection.magnitude)
                    {
                        bounceDirection = bounceDirection.normalized * maxSpeed;
                    }

                    if (efficiency < 1)
                    {
                        bounceDirection *= efficiency;
                    }

                    // Fire sets the state to Flying, uses zero inertia and resets flyRotation.
                    this.Fire(hitPosition, bounceDirection, Vector3.zero, Vector3.down * 0.3f);

                    if (this.OnBounce != null)
                    {
                        // The bouncer is null when the bounce came from an obstacle.
                        this.OnBounce(this, bouncer);
                    }

                    if (this.HitEffect)
                    {
                        HitEffectUtil.Play(this.HitEffect, hitInfo.collider, hitInfo.point);
                    }

                    this.ticksFalling = 0;

                    // The new trajectory is sampled at once, so the second cast in this loop
                    // starts from the bounce point with the new speed.
                    this.trajectory.SetTime(GameTime.FixedTime);
                    this.transform.position = this.trajectory.position;
                    this.Speed = this.trajectory.speed;

                    // If the character overlaps a cannon after a bounce, the first recorded cannon
                    // is entered and no further bounce is cast.
                    if (this.intersectingCannons.Count > 0)
                    {
                        this.intersectingCannons[0].Enter(this);
                        break;
                    }

                    // A return bounce ends the loop, so the reversed motion is not cast again in
                    // the same tick.
                    if (shouldReturn)
                    {
                        break;
                    }
                }
            }

            if (!somethingHit)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Filled by trigger entries and emptied by exits, RemoveIntersectingCannon and the two resets.
    /// Add does not check for duplicates, and Remove drops one entry per call.
    /// </summary>
    private List<Cannon> intersectingCannons = new List<Cannon>();

    public override void CheckpointReset()
    {
        this.intersectingCannons.Clear();
    }

    public override void ReviveReset()
    {
        base.ReviveReset();
        this.intersectingCannons.Clear();
    }

    /// <summary>
    /// Controlled is not a flight state, so Tick stops moving the character until the next Fire.
    /// </summary>
    public virtual void CedeControl()
    {
        this.Speed = Vector3.zero;
        this.State = CannoneerState.Controlled;
        this.FixedOrientation = null;
    }

    public virtual void ClearFired()
    {
    }

    public virtual void Fire(Vector3 position, Vector3 speed, Vector3 inertia, Vector3 gravity, float noGravityTime = 0f)
    {
        this.State = CannoneerState.Flying;

        this.inertia = inertia;
        // The trajectory's start speed includes inertia; Orientation subtracts it again.
        this.trajectory.Start(position, speed + this.inertia, gravity, noGravityTime);

        this.flyRotation = 0;
    }

    public virtual void Die(string cause, float delay)
    {
    }

    public virtual void Encounter(Cannoneer other)
    {
    }

    public virtual void HitSomething(Collider other, RaycastHit? hitInfo = null, string cause = "hitSomething")
    {
        // Setting Dying before anything else makes later calls return here, so one death runs
        // once.
        if (this.IsDying)
        {
            return;
        }

        this.State = CannoneerState.Dying;

        this.StopCoroutines();

        this.PlayAnimation("Idle");

        if (this.CurrentCannon)
        {
            this.CurrentCannon.Exit();
        }

        this.EnableRagdoll();

        RigidbodyHitEffect rigidbodyHitEffect = this.GetComponentInChildren<RigidbodyHitEffect>();

        if (rigidbodyHitEffect)
        {
            // Only the "hitWall" cause leaves ForceFirstHit false.
            rigidbodyHitEffect.ForceFirstHit = cause != "hitWall";

            if (hitInfo.HasValue)
            {
                rigidbodyHitEffect.FirstHitPosition = hitInfo.Value.point;
                rigidbodyHitEffect.FirstHitCollider = hitInfo.Value.collider;
            }
        }

        BulletBoy.Character.AuchClip.PlaySound();

        this.Die(cause, HitSomethingDieDelay);
    }

    public virtual void OnChildCollisionEnter(Collider self, Collider other)
    {
        if (!this.Invincible)
        {
            Obstacle obstacle = other.gameObject.GetComponent<Obstacle>();
            if (obstacle && !obstacle.RagdollMode && !obstacle.DisableKill)
            {
                // A power-up invincible character still dies after 30 bounces, or once it has been
                // inside a cannon for 0.07 s: entered at 10.00, a hit at 10.05 spares it and one
                // at 10.08 kills it.
                if (!this.PowerupInvincible || this.bounceCount >= 30 || (this.CurrentCannon != null && GameTime.FixedTime - this.CurrentCannon.EnterTime >= 0.07f))
                {
                    this.HitSomething(other);
                }
                else if(PowerupInvincible && this.OnHitSomethingWhilePowerUpInvincible != null)
                {
                    OnHitSomethingWhilePowerUpInvincible(other);
                }

                // The obstacle is notified whether or not the character died.
                obstacle.HitSomething();
            }
        }

        CannonCollider c = other.GetComponent<CannonCollider>();
        if (c)
        {
            // Each overlapped cannon is recorded even when it is not entered, so SolveBounces can
            // enter it after a bounce.
            this.intersectingCannons.Add(c.Cannon);

            // Automatic entry needs a living character that is not already in a cannon, and a
            // cannon that does not already hold it.
            if (c.Cannon.Cannoneer != this && this.State != CannoneerState.Dying && this.State != CannoneerState.Falling && this.CurrentCannon == null)
            {
                c.Cannon.Enter(this);
            }
        }
    }

    public virtual void OnChildCollisionExit(Collider self, Collider other)
    {
        CannonCollider c = other.GetComponent<CannonCollider>();

        if (c)
        {
            this.intersectingCannons.Remove(c.Cannon);
        }
    }

    public void RemoveIntersectingCannon(Cannon cannon)
    {
        this.intersectingCannons.Remove(cannon);
    }

    public void EnteredCannon(Cannon cannon)
    {
        this.bounceCount = 0;

        if (this.OnEnterCannon != null)
        {
            this.OnEnterCannon(cannon);
        }
    }

    public virtual void EnableRagdoll()
    {
    }

    public static Cannoneer FromCollider(Collider collider)
    {
        // Returns null when the collider has no CannoneerCollider.
        CannoneerCollider cc = collider.GetComponent<CannoneerCollider>();

        if (cc == null)
        {
            return null;
        }

        return cc.Cannoneer;
    }

    public bool CheckCollisionAtSpeed(Vector3 speed, out RaycastHit hitInfo, out Vector3 hitPosition, bool includeObstacles = false)
    {
        float ds = speed.magnitude;
        // The cast covers one and a half ticks of travel: speed 20 with FixedDelta 0.02 gives 0.6.
        return this.CheckCollisionForward(speed / ds, ds * GameTime.FixedDelta * 1.5f, out hitInfo, out hitPosition, includeObstacles);
    }

    const float castSphereRadius = 0.32f;

    Vector3 lastSphereCastStart;
    Vector3 lastSphereCastStartEnd;
    float lastSphereCastRadius;

    public bool CheckCollisionForward(Vector3 castDirection, float castDistance, out RaycastHit hitInfo, out Vector3 hitPosition, bool includeObstacles)
    {
        const float offset = 0.16f;
        // The cast starts 0.16 behind the position and runs castDistance + 0.16, so it ends
        // castDistance ahead and also catches surfaces the sphere already touches.
        Vector3 initialOffset = castDirection * offset;

        // These values are kept only for OnDrawGizmos.
        lastSphereCastStart = this.transform.position - initialOffset;
        lastSphereCastStartEnd = lastSphereCastStart + castDirection * (castDistance + offset);
        lastSphereCastRadius = castSphereRadius;

        var layerMask = bounceLayer;
        if (includeObstacles)
        {
            layerMask = layerMask | obstaclesLayer;
        }

        bool hit = Physics.SphereCast(this.transform.position - initialOffset, castSphereRadius, castDirection, out hitInfo, castDistance + offset, layerMask);

        // hitInfo.distance counts from the offset start.
        hitPosition = hit ? lastSphereCastStart + castDirection * hitInfo.distance : Vector3.zero;

        return hit;
    }


    const int bounceFrames = 5;

    /**
     * Creates a trailing sparks effect by spawning a particle emitter. Only happens if collision with an obstacle occurs after a first scan.
     * We have to scan twice because some objects don't collide with the capsule collider first.
     */
    private int framesSinceSparks = 0;
    void DoSparks()
    {
        if (Performance.IsSlowDevice)
        {
            return;
        }

        if (PowerUpManager.Instance.Bouncy.Enabled)
        {
            return;
        }

        if (this.Speed.magnitude < 14)
        {
            return;
        }

        // After an emission, framesSinceSparks is 0, so one tick is skipped before the next scan;
        // int.MaxValue keeps scanning every tick until sparks are emitted again.
        if (this.framesSinceSparks < 1)
        {
            ++this.framesSinceSparks;
            return;
        }
        this.framesSinceSparks = int.MaxValue;

        float multi = 1.5f;

        // Obstacles within 0.48 are found first, then a 0.32 sphere is cast 0.16 toward each one's
        // bounds center to get a contact normal.
        Collider[] collisions = Physics.OverlapSphere(this.transform.position, castSphereRadius * multi);
        foreach (Collider collider in collisions)
        {
            if (Obstacle.IsObstacle(collider.gameObject))
            {
                RaycastHit[] casts = Physics.SphereCastAll(this.transform.position, castSphereRadius, (collider.bounds.center - this.transform.position).normalized, castSphereRadius * (multi - 1));

                foreach (RaycastHit info in casts)
                {
                    // Contacts whose normal is 135 degrees or more from the speed do not spark.
                    // Each obstacle emits at most once per scan, but several obstacles can each
                    // emit.
                    if (info.collider == collider && Vector3.Angle(info.normal, this.Speed) < 135f)
                    {
                        this.EmitSparks(info.point);
                        break;
                    }
                }
            }
        }
    }

    public void EmitSparks(Vector3 point)
    {
        if (Performance.IsSlowDevice)
        {
            return;
        }

        if (this.sparks.Length == 0)
        {
            return;
        }

        this.sparks[this.nextSparks].transform.rotation = Quaternion.FromToRotation(Vector3.up, this.Speed);
        this.sparks[this.nextSparks].transform.position = point;
        this.sparks[this.nextSparks].Emit();
        MainAudio.PlaySound("HelmetBrush");

        // The emitters are used in turn: with two, the index alternates 0, 1, 0.
        this.nextSparks = (this.nextSparks + 1) % this.sparks.Length;
        this.framesSinceSparks = 0;
    }

    void OnDrawGizmos()
    {
        Color c = Color.yellow;
        c.a = 0.5f;

        Gizmos.color = c;

        // Draws the start and end spheres of the last forward cast.
        Gizmos.DrawSphere(lastSphereCastStart, lastSphereCastRadius);
        Gizmos.DrawSphere(lastSphereCastStartEnd, lastSphereCastRadius);
    }
}
