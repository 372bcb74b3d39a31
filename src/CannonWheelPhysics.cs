/*
 * Turns a scripted cannon wheel into a rolling rigid body once BulletBoy rides it. Each late fixed
 * tick it passes the wheel's point velocity to the occupied cannon and decides whether riding
 * continues. On the first riding tick it copies CannonWheel's spin and zeroes its Speed. While
 * riding it leads the camera, recaptures BulletBoy if he flies clear and shakes on hard impacts,
 * and CheckpointReset restores the scripted state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CannonWheelPhysics : BaseMonoBehaviour {
    List<Cannon> cannons;

    public Vector3 JumpForce = new Vector3(0, 20, 0);
    public Vector3 JumpOffset = new Vector3(-1, 0, 0);

    public float LookAhead = 1;
    public float MaximumLookAhead = 15;
    public float ShakeFactor = 0.05f;
    public float ShakeTimeScale = 10;
    public float ShakeDuration = 0.5f;
    public float ShakeMinimumVelocity = 15;

    bool isRiding;
    FocusCamera focusCamera;
    float startSpeed;
    float startDefaultZ;
    float lastJump;

    protected override void Start () {
        focusCamera = Camera.main.GetComponent<FocusCamera>();
        startSpeed = GetComponent<CannonWheel>().Speed;
        startDefaultZ = focusCamera.DefaultZ;
        base.Start();
        cannons = GetComponentsInChildren<Cannon>().ToList();
        SceneTicker.Ticker.LateFixedUpdate += () => LateFixedUpdate();

        foreach(Cannon cannon in cannons) {
            Cannon cannonCapture = cannon;
            cannon.Fired += (object sender, System.EventArgs e) => Fired(cannonCapture);
            cannon.InertialWeight = 1;
        }
    }

    /// <summary>
    /// Returns to a kinematic, gravity-free body at the transform's pose, and restoring Speed lets
    /// CannonWheel drive the rotation again.
    /// </summary>
    public override void CheckpointReset() {
        base.CheckpointReset();
        GetComponent<Rigidbody>().position = transform.position;
        GetComponent<Rigidbody>().rotation = transform.rotation;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        lastVelocity = Vector3.zero;
        isRiding = false;
        GetComponent<Rigidbody>().useGravity = false;
        GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<CannonWheel>().Speed = startSpeed;
        focusCamera.DefaultZ = startDefaultZ;
        focusCamera.Offset = Vector3.zero;
    }

    Vector3 lastVelocity;
    System.Collections.IEnumerator shakeCoroutine;

    public void Exit() {
        isRiding = false;
        focusCamera.CustomTarget = null;
    }

    void FixedUpdate() {
        // Applies its own downward acceleration of 20 each physics step, since reset turns
        // built-in gravity off.
        GetComponent<Rigidbody>().AddForce(0, -20, 0, ForceMode.Acceleration);
    }

    void LateFixedUpdate() {
        bool isAttached = false;
        foreach(Cannon cannon in cannons) {
            // The occupied cannon moves with the wheel, so the body's velocity at its position is
            // passed on as extra launch speed.
            if(cannon.Cannoneer == BulletBoy) {
                cannon.UpdateCannoneer();
                cannon.AdditionalSpeed = GetComponent<Rigidbody>().GetPointVelocity(cannon.transform.position);
                isAttached = true;
            }
        }

        // Riding continues while a cannon holds BulletBoy, or while he is between cannons after
        // already riding.
        bool newIsRiding = isAttached || (isRiding && BulletBoy.CurrentCannon == null);

        // On the first riding tick the body turns dynamic, gets a sideways impulse above its
        // centre, and takes its angular velocity from the wheel's Speed and direction. Zeroing
        // Speed stops CannonWheel.AtTime from overriding it.
        if(!isRiding && newIsRiding) {
            GetComponent<Rigidbody>().isKinematic = false;
            GetComponent<Rigidbody>().AddForceAtPosition(Vector3.right * 4, GetComponent<Rigidbody>().position + Vector3.up * 2, ForceMode.Impulse);
            CannonWheel cannonWheel = GetComponent<CannonWheel>();
            GetComponent<Rigidbody>().angularVelocity = cannonWheel.Speed * Vector3.forward * (int)cannonWheel.direction;
            cannonWheel.Speed = 0;
        }
        isRiding = newIsRiding;

        if (isRiding) {
            // The camera target leads by velocity times LookAhead, capped at MaximumLookAhead; for
            // example, speed 20 with LookAhead 1 gives a 15-unit lead.
            Vector3 lookAheadVector = GetComponent<Rigidbody>().velocity * LookAhead;
            if(lookAheadVector.magnitude > MaximumLookAhead) {
                lookAheadVector = lookAheadVector * MaximumLookAhead/lookAheadVector.magnitude;
            }
            focusCamera.CustomTarget = GetComponent<Rigidbody>().position + lookAheadVector;
            focusCamera.DefaultZ = 40; 
        } else {
            focusCamera.CustomTarget = null; 
        }

        SphereCollider c = GetComponent<Collider>() as SphereCollider;
        // If BulletBoy flies beyond the sphere collider's radius while riding, control is taken
        // back and he is put into the nearest cannon.
        if(isRiding && BulletBoy.State == CannoneerState.Flying && Vector3.Distance(BulletBoy.transform.position, transform.position) > c.radius) {
            Cannon closest = cannons.OrderBy(cannon => Vector3.Distance(cannon.transform.position, BulletBoy.transform.position)).First();
            BulletBoy.CedeControl();
            closest.Enter(BulletBoy);
        }

        // A velocity change over ShakeMinimumVelocity in one step that also lowers speed counts as
        // an impact and restarts the shake. The zero check skips the first step after a reset.
        if(lastVelocity != Vector3.zero) {
            if((GetComponent<Rigidbody>().velocity - lastVelocity).magnitude > ShakeMinimumVelocity) {
                if(lastVelocity.magnitude > GetComponent<Rigidbody>().velocity.magnitude) {
                    if (shakeCoroutine != null) {
                        HaltCoroutine(shakeCoroutine);
                    }
                    shakeCoroutine = CameraShake(GetComponent<Rigidbody>().velocity - lastVelocity);
                    RunCoroutine(shakeCoroutine);
                }
            }
        }
        lastVelocity = GetComponent<Rigidbody>().velocity;
    }

    void Fired(Cannon cannon) {
        if (GetComponent<Rigidbody>() == null) {
            return;
        }
        float r = (GetComponent<Collider>() as SphereCollider).radius;
        // Casts a slightly smaller sphere a fifth of the radius downward. If it touches a jumpable
        // surface at least 0.5 s after the last jump, the wheel is launched with JumpForce at
        // JumpOffset.
        RaycastHit[] hits = Physics.SphereCastAll(transform.position, r * 0.9f, Vector3.down, r/5);
        if (hits.Any(hit => hit.collider.gameObject.GetComponent<CannonWheelPhysicsJumpable>() != null)) {
            if(GameTime.FixedTime - lastJump > 0.5f) {
                lastJump = GameTime.FixedTime;
                GetComponent<Rigidbody>().AddForceAtPosition(JumpForce, GetComponent<Rigidbody>().position + JumpOffset, ForceMode.Impulse);
            }
        }   
    }

    System.Collections.IEnumerator CameraShake(Vector3 relativeVelocity) {
        float startTime = GameTime.FixedTime;
        while (GameTime.FixedTime - startTime < ShakeDuration) {
            float t = GameTime.FixedTime - startTime;
            float dampening = 1 - t/ShakeDuration;
            // Both horizontal offsets use the same noise sample, scaled by impact strength and
            // ShakeFactor and fading linearly to zero over ShakeDuration.
            focusCamera.Offset = new Vector3((Mathf.PerlinNoise(t * ShakeTimeScale, 0) - 0.5f) * relativeVelocity.magnitude * ShakeFactor * dampening, 0, (Mathf.PerlinNoise(t * ShakeTimeScale, 0) - 0.5f) * relativeVelocity.magnitude * ShakeFactor * dampening);
            yield return TickerWait.ForUpdate(TickerPriority.First);
        }
        focusCamera.Offset = Vector3.zero;
    }

    void OnTriggerEnter(Collider other) {
        if (other.gameObject.GetComponent<Rush>()) {
            other.gameObject.GetComponent<Rush>().Grab();
        }
        // Hitting a boundary ends the ride: BulletBoy leaves his cannon, is fired backward with
        // the wheel's local velocity, and then dies falling.
        if(other.gameObject.GetComponent<Boundary>()) {
            isRiding = false;
            if (BulletBoy.CurrentCannon != null) {
                BulletBoy.CurrentCannon.Exit();
            }
            BulletBoy.Fire(BulletBoy.transform.position, Vector3.back * 3 + GetComponent<Rigidbody>().GetPointVelocity(BulletBoy.transform.position), Vector3.zero, Cannon.DefaultGravity, 0);
            BulletBoy.DieFalling("CannonWheelFall");
        }
    }
}
