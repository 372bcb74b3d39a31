/*
 * Moves an object along a bezier path at a fixed speed once a cannoneer enters its child Cannon,
 * and bobs it vertically: gravity acts while the offset is at or above zero, buoyancy while it is
 * below. Because the class also runs in edit mode, Start places the object at StartOffset in the
 * editor too. Only in play mode does it subscribe to the cannon's enter and fire events and
 * register Tick before the cannon's own tick. Enter and Fire only change state and vertical
 * velocity. Tick reads them each fixed step to place and tilt the object, steer the camera and
 * carry a flying BulletBoy sideways.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CannonWaterPath : BaseMonoBehaviour
{
    public CameraPathBezierAnimator Path;
    public float Speed = 2;
    public float StartOffset;
        
    public float FireVelocity = -5;
    public float Gravity = -0.3f;
    public float Buoyancy = 0.1f;
    public float Drag = 0.1f;
    public Vector3 CameraOffset = new Vector3(2,2,0);
    

    Cannon cannon;
    float startTime;
    State state;
    float verticalVelocity;
    float verticalPosition;

    float Duration
    {
        // Seconds needed to cover the whole path: an arc length of 20 at Speed 2 gives 10.
        get { return Path.bezier.storedTotalArcLength / Speed; }
    }
    public float CurrentPosition
    {
        // Distance along the path in arc-length units, measured from the startTime set by the
        // first Enter. Example: Speed 2, StartOffset 4 and 3 seconds elapsed give 10.
        get { return ( GameTime.FixedTime - startTime ) * Speed + StartOffset; }
    }

    protected override void Start()
    {
        InitPosition();

        base.Start();

        if (Application.isPlaying)
        {
            cannon = GetComponentInChildren<Cannon>();
            if (cannon == null)
            {
                Debug.Log("No cannon with CannonWaterPath");
                return;
            }
            cannon.OnEnter += Enter;
            cannon.Fired += (a, b) => Fire();
            LocalTickerAdd(TickerPriority.BeforeCannon, Tick);
            if(cannon.Cannoneer != null) Enter();
        }
    }

    public void InitPosition()
    {
        var normalisedOffset = Path.bezier.GetNormalisedT(StartOffset / Path.bezier.storedTotalArcLength);
        transform.position = Path.bezier.GetPathPosition(normalisedOffset);
    }

    public override void CheckpointReset()
    {
        base.CheckpointReset();
        state = State.Idle;
        verticalVelocity = 0;
        verticalPosition = 0;
        ResetCamera();
    }

    void Enter()
    {
        if (state != State.Moving)
        {
            // Only an entry from Idle resets the clock. Re-entering from MovingEmpty keeps
            // startTime, so the path position does not jump back.
            if (state == State.Idle)
            {
                startTime = GameTime.FixedTime;
            }
            state = State.Moving;
        }
        // With FireVelocity -5, each entry adds -2 to the vertical velocity.
        verticalVelocity += FireVelocity / 2.5f;       //Every time we enter we slightly move back in
    }

    void Fire()
    {
        BulletBoy.Flip();
        verticalVelocity = FireVelocity;
    }

    void ResetCamera()
    {
        Camera.main.GetComponent<FocusCamera>().CustomTarget = null;
    }

    void Tick()
    {
        // Once BulletBoy sits in a different cannon, travel continues as MovingEmpty, without
        // camera control or dragging him along.
        if(state == State.Moving && BulletBoy.CurrentCannon != null && BulletBoy.CurrentCannon != cannon)
        {
            state = State.MovingEmpty;
            ResetCamera();
        }
        if (state == State.Idle) return;
        // Fraction of the path covered, equal to CurrentPosition divided by arc length. Clamping
        // holds the object at the end once the fraction passes 1.
        var distance = (GameTime.FixedTime - startTime) / Duration + StartOffset / Path.bezier.storedTotalArcLength;
        distance = Mathf.Clamp01(distance);
        var time = Path.bezier.GetNormalisedT(distance);
        var position = Path.bezier.GetPathPosition(time);
        // Samples a point one arc-length unit further in curve parameter to get a tangent. The
        // normal (-y, x) turns that tangent 90 degrees in the XY plane, so a tangent along +X
        // gives an up normal and no tilt.
        var lookAhead = Path.bezier.GetPathPosition(time + 1.0f / Path.bezier.storedTotalArcLength);
        var direction = lookAhead - position;
        var normal = new Vector3(-direction.y,direction.x,0);

        verticalPosition += verticalVelocity * GameTime.FixedDelta;
        // Integrates the offset first, then updates velocity. Drag then scales the velocity every
        // step, so 0.1 keeps a tenth of it.
        if (verticalPosition >= 0)
        {
            verticalVelocity += Gravity * GameTime.FixedDelta;
        }
        else
        {
            verticalVelocity += Buoyancy * GameTime.FixedDelta;
        }
        verticalVelocity *= Drag;

        if (state == State.Moving)
        {
            // Set before the vertical offset is added, so the camera follows the path rather than
            // the bobbing.
            Camera.main.GetComponent<FocusCamera>().CustomTarget = position + CameraOffset;
        }

        position.y += verticalPosition;

        transform.position = position;
        transform.localRotation = Quaternion.FromToRotation(Vector3.up, normal);
        //MoveBoy
        if (BulletBoy.State == CannoneerState.Flying && state == State.Moving)
        {
            // Shifts the start of the flying boy's trajectory along X by his gap to this object,
            // so his flight is carried with it each tick.
            BulletBoy.trajectory.startPosition += new Vector3(transform.position.x - BulletBoy.transform.position.x, 0, 0);
            BulletBoy.trajectory.startSpeed.z = 0;        //Just so our direction stays in the plane
        }
    }

    public Vector3 PositionAtOffset(float offset)
    {
        // Same sampling as Tick, but for any arc-length offset, clamped to the ends of the path.
        var distance = Mathf.Clamp01(offset / Path.bezier.storedTotalArcLength);
        var time = Path.bezier.GetNormalisedT(distance);
        var position = Path.bezier.GetPathPosition(time);
        return position;
    }

    public Vector3 ForwardAtOffset(float offset)
    {
        var distance = Mathf.Clamp01(offset / Path.bezier.storedTotalArcLength);
        var time = Path.bezier.GetNormalisedT(distance);
        var position = Path.bezier.GetPathPosition(time);
        var lookAhead = Path.bezier.GetPathPosition(time + 1.0f / Path.bezier.storedTotalArcLength);
        var direction = lookAhead - position;
        return direction.normalized;
    }
    
    enum State
    {
        Idle,
        Moving,
        MovingEmpty
    }
}
