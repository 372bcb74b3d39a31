/*
 * Takes over BulletBoy's flight while he is within WindWidth of a bezier path. It replaces his
 * trajectory with motion that accelerates up while he holds fire and down otherwise, each
 * direction capped at a set vertical speed. Tick polls his distance to the path every step and
 * calls OnEnter or OnExit. OnEnter cedes control and registers ControlBulletBoy, which moves,
 * poses and rotates him and steers the camera ahead along the path. OnExit then fires him out with
 * the wind's current velocity, while CheckpointReset drops control without firing.
 */
using System;
using System.Collections;
using UnityEngine;

public class Wind : BaseMonoBehaviour
{
    /// <summary>
    /// Records which phase the current trajectory uses, so a change in BulletBoy.Firing is caught
    /// as an edge and restarts the trajectory only once.
    /// </summary>
    bool rising;
    bool controlling;
    /// <summary>
    /// True during the entry clip, so ControlBulletBoy does not overwrite it with the WindFly pose.
    /// </summary>
    bool entering;
    Transform BBNeck;
    private FocusCamera focusCamera;

    Trajectory trajectory = new Trajectory();

    public CameraPathBezier Path;
    public float WindWidth = 5;

    public Vector3 FallAcceleration = new Vector3(0, -20, 0);
    public Vector3 RiseAcceleration = new Vector3(0, 25, 0);

    public float RiseSpeed = 8;
    public float FallSpeed = 6;
    public Vector3 FallForwardSpeed = new Vector3(9, 0, 0);
    public Vector3 RiseForwardSpeed = new Vector3(8, 0, 0);
    public Vector3 LookAhead = new Vector3(5, 0, 0);


    public event Action OnBBEnter;


    protected override void Start()
    {
        focusCamera = Camera.main.GetComponent<FocusCamera>();
        base.Start();

        LocalTickerAdd(TickerPriority.AfterBulletBoy, Tick);
        
        if (Path == null)
        {
            Path = GetComponent<CameraPathBezier>();
            

        }
        BBNeck = GameObjectExtension.FindChild(BulletBoy.transform, "Neck").transform;
    }


    public override void CheckpointReset()
    {
        base.CheckpointReset();
        LocalTicker.Remove(ControlBulletBoy);
        controlling = false;
        focusCamera.CustomTarget = null;
    }

    void OnEnter()
    {
        if (BulletBoy.State != CannoneerState.Flying) return;

        rising = false;
        controlling = true;
        // Forces forward speed to the fall value while keeping the entry speed's other components.
        var newSpeed = changeSpeed(BulletBoy.trajectory.SpeedAtTime(GameTime.FixedTime), FallForwardSpeed);
        // Limits the entry descent to FallSpeed: a vertical speed of -10 becomes -6 with the
        // default of 6.
        if (newSpeed.y < -FallSpeed) newSpeed.y = -FallSpeed;
        trajectory.Start(BulletBoy.trajectory.PositionAtTime(GameTime.FixedTime), newSpeed, FallAcceleration, FallSpeed);

        BulletBoy.CedeControl();
        BulletBoy.transform.localRotation = Quaternion.identity;
        BulletBoy.MaxRotationSpeed = 0;
        BulletBoy.TrailRenderer.time = 0.3f;
        BulletBoy.TrailRenderer.startWidth = 0.2f;
        BulletBoy.TrailRenderer.endWidth = 1;
        BulletBoy.Wind = this;


        RunCoroutine(EnterAnimation());
        if(OnBBEnter != null) OnBBEnter();
        // Removed again by OnExit and by CheckpointReset.
        LocalTickerAdd(TickerPriority.BulletBoy, ControlBulletBoy);
    }

    IEnumerator EnterAnimation()
    {
        entering = true;
        // Entering while descending picks the top entry clip.
        BulletBoy.PlayAnimation(trajectory.SpeedAtTime(GameTime.FixedTime).y < 0 ? "WindEnterTop" : "WindEnter");
        yield return TickerWait.ForAnimation(BulletBoy);
        entering = false;
    }

    void OnExit()
    {
        LocalTicker.Remove(ControlBulletBoy);
        // Releases BulletBoy only if this wind still controls him and he is not in a cannon. He is
        // fired with the wind's current velocity, no extra acceleration and default cannon
        // gravity.
        if (controlling && BulletBoy.State == CannoneerState.Controlled && BulletBoy.CurrentCannon == null)
        {
            BulletBoy.Fire(BulletBoy.transform.position, trajectory.SpeedAtTime(GameTime.FixedTime), Vector3.zero, Cannon.DefaultGravity, 0);
            RunCoroutine(ExitAnimation());
        }
        focusCamera.CustomTarget = null;
        controlling = false;
        BulletBoy.Wind = null;
    }

    IEnumerator ExitAnimation()
    {
        BulletBoy.PlayAnimation(trajectory.SpeedAtTime(GameTime.FixedTime).y > 0 ? "WindExitTop" : "WindExitBottom");
        // Holds him upright only for the length of the exit clip.
        BulletBoy.FixedOrientation = Vector3.up;
        yield return TickerWait.ForAnimation(BulletBoy);
        BulletBoy.FixedOrientation = null;
        if (BulletBoy.State == CannoneerState.Flying)
        {
            BulletBoy.PlayAnimation("Fly");
        }
    }

    void ControlBulletBoy()
    {
        // Any loss of control ends the wind through OnExit, which also unregisters this method.
        if (!controlling || BulletBoy.State != CannoneerState.Controlled || BulletBoy.CurrentCannon != null)
        {
            OnExit();
            return;
        }

        var speed = trajectory.SpeedAtTime(GameTime.FixedTime);
        // An edge in Firing restarts the trajectory from the current position and speed, using the
        // other phase's forward speed, acceleration and cap.
        if (!rising && BulletBoy.Firing)
        {
            rising = true;
            Vector3 newSpeed = changeSpeed(speed, RiseForwardSpeed);
            trajectory.Start(trajectory.PositionAtTime(GameTime.FixedTime), newSpeed, RiseAcceleration, RiseSpeed);
        }
        else if (rising && !BulletBoy.Firing)
        {
            rising = false;
            var newSpeed = changeSpeed(speed, FallForwardSpeed);
            trajectory.Start(trajectory.PositionAtTime(GameTime.FixedTime), newSpeed, FallAcceleration, FallSpeed);
        }

        BulletBoy.transform.position = trajectory.PositionAtTime(GameTime.FixedTime);
        BulletBoy.Speed = trajectory.SpeedAtTime(GameTime.FixedTime);
        var xzSpeed = BulletBoy.Speed;
        xzSpeed.y = 0;
        // Maps vertical speed from -FallSpeed..RiseSpeed onto 0..1. With the defaults 6 and 8, y =
        // -6 gives 0, y = 1 gives 0.5 and y = 8 gives 1. Each clip is posed at (1 - coef) of its
        // length, so rising shows its start and falling its end. Sample then Stop applies that
        // pose without playing the clip.
        var coef = (BulletBoy.Speed.y + FallSpeed) / (FallSpeed + RiseSpeed);
        if (coef < 0) coef = 0;
        if (coef > 1) coef = 1;
        if (!entering)
        {
            BulletBoy.PlayAnimation("WindFly");
            var animation = BulletBoy.GetComponentInChildren<Animation>();
            foreach (AnimationState state in animation)
            {
                state.time = (1 - coef) * state.length;
            }
            animation.Sample();
            animation.Stop();
        }

        // Wobbles up to five degrees either way about the velocity while facing the horizontal
        // direction of travel.
        var directionRotation = Quaternion.AngleAxis(Mathf.Sin(Time.time * 10) * 5, BulletBoy.Speed);
        BulletBoy.transform.localRotation = Quaternion.FromToRotation(Vector3.right, xzSpeed) * directionRotation;
        // Keeps the trail emitted from the neck transform found in Start.
        BulletBoy.TrailRenderer.transform.position = BBNeck.position;

        // The camera aims at the path point at BulletBoy's X plus LookAhead.x.
        var lookAhead = Path.GetPointAtX((BulletBoy.transform.position + LookAhead).x);
        
        focusCamera.CustomTarget = Path.GetPathPosition(lookAhead);

    }

    void Tick()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (Path.controlPoints.Length == 0) return;

        // Only curve positions strictly inside 0..1 count, so beyond either end of the path he is
        // outside the wind.
        var position = Path.GetPointAtX(BulletBoy.transform.position.x);
        bool boyWithinWind = false;
        if (position > 0 && position < 1)
        {
            var point = Path.GetPathPosition(position);
            var distance = Vector3.Distance(point, BulletBoy.transform.position);
            boyWithinWind = distance < WindWidth;
        }
        if (!controlling && boyWithinWind)
        {
            // No entry when his last cannon carries a RunnerEndCannon component.
            if (BulletBoy.LastCannon == null || BulletBoy.LastCannon.GetComponent<RunnerEndCannon>() == null)
            {
                OnEnter();
            }
        }
        if (controlling && !boyWithinWind)
        {
            OnExit();
        }
    }

    Vector3 changeSpeed(Vector3 enter, Vector3 forward)
    {
        // Replaces the part of enter along forward with forward's length and keeps the rest.
        // Example: enter (12,-10,0) with forward (9,0,0) gives (9,-10,0).
        return enter + (forward.magnitude - Vector3.Dot(enter, forward.normalized)) * forward.normalized;
    }

    /// <summary>
    /// Accelerates at a constant rate until the speed along the acceleration reaches the cap, then
    /// moves at constant velocity. The rise-named fields hold whichever phase last called Start,
    /// falling included.
    /// </summary>
    class Trajectory
    {
        public Vector3 startPosition;
        public float startTime;
        public Vector3 riseAcceleration;
        public Vector3 riseSpeed;

        public Vector3 startSpeed = Vector3.zero;

        float accelerationTime;
        Vector3 riseSpeedStartPosition;

        public Vector3 SpeedAtTime(float time)
        {
            var relativeTime = time - startTime;
            return relativeTime < accelerationTime ? startSpeed + riseAcceleration * relativeTime : riseSpeed;
        }

        public Vector3 PositionAtTime(float time)
        {
            var relativeTime = time - startTime;
            return relativeTime < accelerationTime
                ? startPosition + startSpeed * relativeTime + riseAcceleration * 0.5f * relativeTime * relativeTime
                : riseSpeedStartPosition + riseSpeed * (relativeTime - accelerationTime);
        }

        public void Start(Vector3 position, Vector3 speed, Vector3 riseAcceleration, float riseSpeed)
        {
            startPosition = position;
            startSpeed = speed;
            startTime = GameTime.FixedTime;
            this.riseAcceleration = riseAcceleration;
            var speedInAccelerationDirection = Vector3.Dot(speed, riseAcceleration.normalized);
            // Time needed to reach the cap. Example: falling with vertical speed -2, acceleration
            // (0,-20,0) and cap 6 gives a component of 2, so (6-2)/20 = 0.2 s, after which speed
            // is -6. A speed already past the cap gives zero, and the start speed is kept.
            accelerationTime = (riseSpeed - speedInAccelerationDirection) / riseAcceleration.magnitude;
            if (accelerationTime < 0) accelerationTime = 0;
            this.riseSpeed = speed + riseAcceleration * accelerationTime;
            // Position where constant-velocity motion begins, so PositionAtTime stays continuous
            // at the switch.
            riseSpeedStartPosition = startPosition + startSpeed * accelerationTime +
                                     riseAcceleration * 0.5f * accelerationTime * accelerationTime;
        }
    }
}
