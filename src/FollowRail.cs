using System.Collections;
using FluffyUnderware.Curvy;
using UnityEngine;

/// <summary>
/// Handles all the logic for a cannon that follows a rail.
/// </summary>
[ExecuteInEditMode]
public class FollowRail : BaseMonoBehaviour {
    /// <summary>
    /// Starting speed. Speed increases reaching the end of the rail. Also, if the rail goes up, the speed decreases.
    /// </summary>
    public float StartSpeed = 9.0f;

    /// <summary>
    /// Minimum speed. Normally the player should hit something with this speed.
    /// </summary>
    public float MinSpeed = 4.0f;

    /// <summary>
    /// Maximum speed. Can never go faster than this.
    /// </summary>
    public float MaxSpeed = 15.0f;

    /// <summary>
    /// How much the speed increases for each second.
    /// </summary>
    public float Accel = 40.0f;

    /// <summary>
    /// Distance from the start where the player starts the cannon. Used when the checkpoint is at the beginning.
    /// </summary>
    public float StartDistance = 1.0f;

    /// <summary>
    /// The spline path (make sure it doesn't scale).
    /// </summary>
    public CurvySpline Spline;

    /// <summary>
    /// Reference to the cannon. When the player enters, starts playing.
    /// </summary>
    public Cannon Cannon;

    /// <summary>
    /// The original parent. We need to re-parent the rail to avoid clipping.
    /// </summary>
    private Transform originalParent;

    /// <summary>
    /// Audio source. If it's null, the rail has no audio source.
    /// </summary>
    AudioSource railSound;

    /// <summary>
    /// The dummy cannon game object. We need to preallocate it to avoid allocating when the player dies.
    /// </summary>
    public GameObject DummyCannon;

    /// <summary>
    /// When the player dies, we disconnect the cannon from the rail, and move it to the "dummy cannon". From there,
    /// it can fly free. This is implemented this way because we don't always know if the player will die. It avoids
    /// more allocating.
    /// </summary>
    private GameObject cannonClone;

    /// <summary>
    /// True if the player's dead.
    /// </summary>
    bool flying;

    /// <summary>
    /// Skinned mesh renderer of the cannon.
    /// </summary>
    SkinnedMeshRenderer cannonRenderer;
    /// <summary>
    /// Renderer of the dummy cannon. Nothing in this class assigns or reads it.
    /// </summary>
    SkinnedMeshRenderer dummyRenderer;

    /// <summary>
    /// The vector where we store the cannon's starting local position. Used when player respawns.
    /// </summary>    
    [HideInInspector]
    public Vector3 startCannonPosition;

    /// <summary>
    /// Same as the one for the cannon, for the cart.
    /// </summary>
    [HideInInspector]
    public Vector3 startCartPosition;

    /// <summary>
    /// Same as the one for position.
    /// </summary>
    [HideInInspector]
    public Quaternion startCannonRotation;

    /// <summary>
    /// Same one as the one for position.
    /// </summary>
    [HideInInspector]
    public Quaternion startCartRotation;

    /// <summary>
    /// Same as the "DummyCannon" one.
    /// </summary>
    public GameObject DummyCart;

    /// <summary>
    /// The cart game object.
    /// </summary>
    public GameObject Cart;

    /// <summary>
    /// Cart renderer.
    /// </summary>
    Renderer cartRenderer;

    /// <summary>
    /// The sparks particle system.
    /// </summary>
    public ParticleSystem Sparks;

    /// <summary>
    /// The falling coroutine, run on the global ticker so it survives the rail being disabled.
    /// </summary>
    private IEnumerator globalCoroutine;

    /// <summary>
    /// Runs before the runner's own setup so the rail is in place when the runner positions things.
    /// </summary>
    protected override void Awake() {
        initPriority = TickerPriority.BeforeRunner;
        base.Awake();
    }

    /// <summary>
    /// Ticker is still not set up in awake(), that's why we delay some stuff.
    /// </summary>
    public override void Init() {
        // EDITOR BUG: It seems it calls this code every time there's a compilation. We need to
        // manually check that we're on playing mode. This behaviour doesn't happen in the iOS version.
        if (!Application.isPlaying)
            return;

        // May be null; every use of railSound is guarded, so a rail without an AudioSource plays
        // silently.
        railSound = GetComponent<AudioSource>();
        originalParent = transform.parent;

        // initialize startCannonPosition if it hasn't been initialized yet.
        // the reason of "hasn't been initialized yet" is because of an editor bug: when the
        // player dies, the positions are set to zero and, when we load the map again, they have
        // zero values. We anly want to do it when we upload the map from zero, so we can restore
        // it after a checkpoint.
        if (startCannonPosition == Vector3.zero) {
            startCannonPosition = Cannon.transform.localPosition;
            startCannonRotation = Cannon.transform.localRotation;
        }
        if (startCartPosition == Vector3.zero) {
            startCartPosition = Cart.transform.localPosition;
            startCartRotation = Cart.transform.localRotation;
        }

        // The dummy waits at the cannon's starting pose so that switching to it on a crash shows
        // no jump.
        DummyCannon.transform.localPosition = startCannonPosition;
        DummyCannon.transform.localRotation = startCannonRotation;

        // Marks every segment dirty and rebuilds, so Length and interpolation are valid before the
        // first setPosition.
        Spline.SetDirtyAll(true, true);
        Spline.Refresh();

        base.Init();
        // Subscribes only after base.Init(), because Zone is used on this line.
        Zone.GetComponent<RunnerSection>().OnReset += CheckpointReset;
    }

    /// <summary>
    /// Reset the cannon to its beginning.
    /// </summary>
    public override void CheckpointReset() {
        // Order matters below: the cannon and cart are re-parented to the rail before the rail
        // itself returns to originalParent.
        Sparks.Stop();
        flying = false;
        gameObject.SetActive(true);

        // reset the dummy cannon and place it at starting position
        DummyCannon.transform.localPosition = startCannonPosition;
        DummyCannon.transform.localRotation = startCannonRotation;
        DummyCannon.SetActive(false);
        // Velocities are cleared on the Rigidbody of an inactive object, so reactivating it later
        // does not launch it with stale motion.
        DummyCannon.GetComponent<Rigidbody>().velocity = Vector3.zero;
        DummyCannon.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

        // reset the real cannon and place it at starting position
        Cannon.transform.parent = transform;
        Cannon.transform.localRotation = startCannonRotation;
        Cannon.transform.localPosition = startCannonPosition;

        // reset cart too (same stuff as above)
        DummyCart.SetActive(false);
        Cart.transform.parent = transform;
        Cart.transform.localPosition = startCartPosition;
        Cart.transform.localRotation = startCartRotation;
        Rigidbody cartRigid = DummyCart.GetComponent<Rigidbody>();
        cartRigid.velocity = Vector3.zero;
        cartRigid.angularVelocity = Vector3.zero;
        DummyCart.transform.localPosition = Vector3.zero;
        DummyCart.transform.localRotation = Quaternion.identity;

        Cannon.gameObject.SetActive(true);
        Cannon.GetComponentInChildren<Collider>().enabled = true;
        Cart.gameObject.SetActive(true);

        // Undoes the re-parenting done at the end of Play().
        transform.parent = originalParent;
        StopCoroutines();
        // Removing before adding keeps exactly one subscription, however many resets happen.
        Cannon.OnEnter -= onEnter;
        Cannon.OnEnter += onEnter;
        enabled = true;
        // Places the rail at StartDistance so the cannon sits in its starting spot before the
        // player enters.
        setPosition(StartDistance);
        // The falling coroutine runs on the global ticker, so StopCoroutines does not reach it; it
        // is stopped here by hand.
        if (globalCoroutine != null) {
            GlobalTicker.Stop(globalCoroutine);
            globalCoroutine = null;
        }
    }

    public override void ReviveReset()
    {
        this.CheckpointReset();
    }

    /// <summary>
    /// When the player enters the rail.
    /// </summary>
    void onEnter() {
        // Unsubscribes at once so a second entry during the ride cannot start Play twice.
        // CheckpointReset subscribes again.
        Cannon.OnEnter -= onEnter;
        RunCoroutine(Play());
    }

    /// <summary>
    /// Set the position and rotation for the rail based on the rail position. This code was adapted from Curvy samples.
    /// </summary>
    /// <param name="distance">Position in the rail's spline.</param>
    /// <returns></returns>
    Vector3 setPosition(float distance) {
        // Spline points and directions are in the spline's local space; they are converted to
        // world space before use.
        Vector3 pos = Spline.InterpolateByDistanceFast(distance);
        pos = Spline.transform.TransformPoint(pos);
        Vector3 tan = Spline.transform.TransformDirection(Spline.GetTangentByDistance(distance));
        Vector3 up = Spline.transform.TransformDirection(Spline.GetOrientationUpFast(Spline.DistanceToTF(distance)));
        transform.position = pos;
        // The extra 270° yaw lines the rail model's forward axis up with the spline tangent.
        var look = Quaternion.LookRotation(tan, up) * Quaternion.Euler(new Vector3(0, 270));
        Debug.DrawRay(transform.position, up * 10);
        GUI.color = Color.red;
        Debug.DrawRay(transform.position, tan * 10);
        transform.rotation = look;
        return tan;
    }

    /// <summary>
    /// Moves the rail along the spline each tick, then hands over to continueFalling with the exit
    /// velocity and spin.
    /// </summary>
    private IEnumerator Play() {

        cannonRenderer = Cannon.GetComponentInChildren<SkinnedMeshRenderer>();
        cartRenderer = Cart.GetComponentInChildren<Renderer>();

        if (!Performance.IsSlowDevice)
            Sparks.Play();

        // traverse the rail regulating the speed. End when traveled all.
        float distance = this.StartDistance;
        float currentSpeed = this.StartSpeed;

        if (railSound) {
            railSound.loop = true;
            railSound.Play();
        }

        // Ends on the first step where distance reaches or passes Spline.Length. The last position
        // set may be up to one step short of the end.
        while (distance < Spline.Length) {
            var tan = setPosition(distance);

            // the accel corresponds to the up vector
            currentSpeed += -tan.y * this.Accel * GameTime.FixedDelta;
            currentSpeed = Mathf.Clamp(currentSpeed, this.MinSpeed, this.MaxSpeed);

            distance += currentSpeed * GameTime.FixedDelta;

            yield return TickerWait.ForUpdate(TickerPriority.First);

        }


        // Exit velocity is the current speed along the tangent at TF 1, the end of the spline.
        Vector3 speed = currentSpeed * Spline.transform.TransformDirection(Spline.GetTangentFast(1));

        // Compares the tangent 1.5 units before the end with the end tangent to get the curve's
        // turn rate. Dividing by the time to cover 1.5 units gives degrees per second. Example:
        // 30° at speed 15 gives 30 / 0.1 = 300°/s.
        float before = this.Spline.DistanceToTF(Spline.Length - 1.5f);
        Quaternion deltaRot = Quaternion.FromToRotation(this.Spline.GetTangent(before), this.Spline.GetTangent(1));
        float angle;
        Vector3 axis;
        deltaRot.ToAngleAxis(out angle, out axis);
        angle /= 1.5f / currentSpeed;

        // Re-parented to the runner's parent so the free flight is not moved by the rail's
        // original hierarchy.
        transform.parent = SingletonMonoBehaviour<Runner>.Instance.transform.parent;

        Sparks.Stop();

        globalCoroutine = GlobalTicker.Run(continueFalling(angle, axis, speed));
    }

    /// <summary>
    /// Check that both the cannon and cart mesh are not visible as after the player dies, the cannon is re-parented
    /// so it can fly around crazily (since it's still attached to the rail, which is running at a fast speed).
    /// Since we don't want to have any random logic there, we check if none of the meshes is visible to disable
    /// the rail.
    /// </summary>
    bool checkCannonOutOfView() {
        // Each dummy is deactivated on its own once its mesh leaves view. The rail returns to its
        // parent only when both are gone.
        if (!cannonRenderer.isVisible)
            DummyCannon.SetActive(false);
        if (!cartRenderer.isVisible)
            DummyCart.SetActive(false);

        if (!DummyCannon.activeSelf && !DummyCart.activeSelf) {
            transform.parent = originalParent;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Free flight after the rail: gravity grows every tick, the rail spins at the exit rate, and a
    /// hit or leaving view ends it.
    /// </summary>
    IEnumerator continueFalling(float angle, Vector3 axis, Vector3 speed) {
        fallingSpeed = speed;
        flying = true;

        if (railSound)
            railSound.Stop();

        // Gravity itself grows by 20 per second, so the fall speeds up faster than under constant
        // gravity.
        float gravity = 0.1f;

        // The collider is turned off so the flying cannon no longer counts as an enterable cannon.
        Cannon.GetComponentInChildren<Collider>().enabled = false;
        BulletBoy.RemoveIntersectingCannon(Cannon);

        while (true) {
            // gravity
            gravity += GameTime.FixedDelta * 20;
            fallingSpeed += new Vector3(0, -gravity * GameTime.FixedDelta);
            transform.position = transform.position + fallingSpeed * GameTime.FixedDelta;
            transform.rotation = transform.rotation * Quaternion.AngleAxis(angle * GameTime.FixedDelta, axis);

            if (!this.Zone.ZoneEnabled)
            {
                // Without this tick the cannon's trigger logic would stall while its zone is not
                // running.
                Cannon.Tick(); // Needed because OnTriggerEnter relies on stuff not tickable if the zone is not running
            }
    
            // when "falling down", if we hit the "sections" trigger, that means the player fell down,
            // run the regular FallDown behaviour.
            if (Cannon.Cannoneer == global::BulletBoy.Instance && SingletonMonoBehaviour<Runner>.Instance.IsBelowSections(global::BulletBoy.Instance)) {
                // Exit before DieFalling, so the death is handled with the player out of the
                // cannon.
                Cannon.Exit();
                global::BulletBoy.Instance.DieFalling("Rail ended");
            }

            // this has to be last, otherwise it makes some flaky (disappear) frames
            yield return TickerWait.ForUpdate(TickerPriority.First);

            // detect for dummy cannon activation
            if (DummyCannon.activeSelf)
                break;

            // have to return before disabling the rail the line below has a bug that sets to inactive
            // even next frames...            
            if (!cannonRenderer.isVisible && !cartRenderer.isVisible && !Cannon.Cannoneer)
            { gameObject.SetActive(false); break; }

        }

        // 0.2 seconds to reattach the cannon
        yield return TickerWait.ForSeconds(0.2f, TickerPriority.First);

        // wait until dummycannon is outside view to disable stuff
        while (true) {
            if (checkCannonOutOfView())
                break;
            yield return TickerWait.ForUpdate(TickerPriority.First);
        }
    }

    /// <summary>
    /// Hands the meshes over to the physics dummies, which inherit the current flight velocity. The
    /// guard makes repeat calls do nothing.
    /// </summary>
    void enableDummy() {
        if (DummyCannon.activeSelf)
            return;
        DummyCannon.SetActive(true);
        Cannon.transform.parent = DummyCannon.transform;
        DummyCannon.GetComponent<Rigidbody>().velocity = fallingSpeed;
        DummyCart.SetActive(true);
        Cart.transform.parent = DummyCart.transform;
        DummyCart.GetComponent<Rigidbody>().velocity = fallingSpeed;
    }

    /// <summary>
    /// When flying off the rail, hitting something kills the cannoneer and frees the dummy cannon.
    /// </summary>
    /// <param name="other"></param>
    void OnTriggerEnter(Collider other) {
        // Only the first hit while flying counts; flying is cleared so later triggers are ignored.
        if (flying) {
            // only kill cannoneer if we hit a wall or a cube or similar
            if (this.Cannon.Cannoneer)
                this.Cannon.Cannoneer.HitSomething(other, null, "Rail cannon hit something");
            flying = false;
            enableDummy();
        }


    }

    Vector3 fallingSpeed;
}
