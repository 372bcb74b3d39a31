/*
 * Runs the same wind flight as Wind, but BulletBoy enters and leaves through this object's trigger
 * collider rather than by distance to a path. The camera, the trail position and BulletBoy's Wind
 * reference are left alone. Entering builds a falling trajectory and registers ControlBulletBoy.
 * That step switches between rising and falling on edges of Firing and poses and rotates him.
 * Leaving unregisters the step and, if he is still controlled and not in a cannon, fires him out
 * with the wind's velocity.
 */
using System;
using System.Collections;
using UnityEngine;

public class WindLegacy : BaseMonoBehaviour
{
    bool rising;
    bool controlling;
    bool entering;

    Trajectory trajectory = new Trajectory();

    public Vector3 FallAcceleration = new Vector3(0, -20, 0);
    public Vector3 RiseAcceleration = new Vector3(0, 25, 0);

    public float RiseSpeed = 8;
    public float FallSpeed = 6;
    public Vector3 FallForwardSpeed = new Vector3(9, 0, 0);
    public Vector3 RiseForwardSpeed = new Vector3(8, 0, 0);

    public event Action OnBBEnter;

    public override void CheckpointReset()
    {
        base.CheckpointReset();
        // Only unregisters the control step, so controlling keeps its value.
        LocalTicker.Remove(ControlBulletBoy);
    }

    void OnTriggerEnter(Collider other)
    {
        // Ignores colliders other than BulletBoy's, and any contact while he is not flying.
        if (Cannoneer.FromCollider(other) != BulletBoy) return;

        if (BulletBoy.State != CannoneerState.Flying) return;

        rising = false;
        controlling = true;
        var newSpeed = changeSpeed(BulletBoy.trajectory.SpeedAtTime(GameTime.FixedTime), FallForwardSpeed);
        // Caps the entry descent at FallSpeed after the forward speed has been forced.
        if (newSpeed.y < -FallSpeed) newSpeed.y = -FallSpeed;
        trajectory.Start(BulletBoy.trajectory.PositionAtTime(GameTime.FixedTime), newSpeed, FallAcceleration, FallSpeed);

        BulletBoy.CedeControl();
        BulletBoy.transform.localRotation = Quaternion.identity;
        BulletBoy.MaxRotationSpeed = 0;
        BulletBoy.TrailRenderer.time = 0.3f;
        BulletBoy.TrailRenderer.startWidth = 0.2f;
        BulletBoy.TrailRenderer.endWidth = 1;

        RunCoroutine(EnterAnimation());
        if(OnBBEnter != null) OnBBEnter();
        LocalTickerAdd(TickerPriority.BulletBoy, ControlBulletBoy);
    }

    IEnumerator EnterAnimation()
    {
        // Keeps ControlBulletBoy from replacing the entry clip with the WindFly pose until the
        // clip ends.
        entering = true;
        BulletBoy.PlayAnimation(trajectory.SpeedAtTime(GameTime.FixedTime).y < 0 ? "WindEnterTop" : "WindEnter");
        yield return TickerWait.ForAnimation(BulletBoy);
        entering = false;
    }
    
    void OnTriggerExit(Collider other)
    {
        if (Cannoneer.FromCollider(other) != BulletBoy) return;
        LocalTicker.Remove(ControlBulletBoy);
        // Fires him out only if this wind still controls him and he has not landed in a cannon. He
        // leaves with the current wind velocity and default cannon gravity.
        if (controlling && BulletBoy.State == CannoneerState.Controlled && BulletBoy.CurrentCannon == null)
        {
            BulletBoy.Fire(BulletBoy.transform.position, trajectory.SpeedAtTime(GameTime.FixedTime), Vector3.zero, Cannon.DefaultGravity, 0);
            RunCoroutine(ExitAnimation());
        }
        controlling = false;
    }

    IEnumerator ExitAnimation()
    {
        BulletBoy.PlayAnimation(trajectory.SpeedAtTime(GameTime.FixedTime).y > 0 ? "WindExitTop" : "WindExitBottom");
        // Upright only while the exit clip plays.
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
        // Losing control only clears controlling. This step stays registered, doing nothing, until
        // OnTriggerExit or CheckpointReset removes it.
        if (!controlling || BulletBoy.State != CannoneerState.Controlled || BulletBoy.CurrentCannon != null)
        {
            controlling = false;
            return;
        }

        var speed = trajectory.SpeedAtTime(GameTime.FixedTime);
        // Each edge in Firing restarts the trajectory from where it is now, with the other phase's
        // parameters.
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
        // Vertical speed 4 with the defaults gives (4+6)/14, about 0.71, posing each clip near 29%
        // of its length.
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

        // Faces the horizontal travel direction with a small oscillating roll about the velocity.
        var directionRotation = Quaternion.AngleAxis(Mathf.Sin(Time.time * 10) * 5, BulletBoy.Speed);
        BulletBoy.transform.localRotation = Quaternion.FromToRotation(Vector3.right, xzSpeed) * directionRotation;
    }

    Vector3 changeSpeed(Vector3 enter, Vector3 forward)
    {
        // Sets the speed along forward to forward's length: enter (5,3,0) with forward (8,0,0)
        // gives (8,3,0).
        return enter + (forward.magnitude - Vector3.Dot(enter, forward.normalized)) * forward.normalized;
    }

    /// <summary>
    /// Constant acceleration until the speed along it hits the cap, then constant velocity, with
    /// both pieces joined at accelerationTime.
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
            // Example for rising: acceleration (0,25,0), vertical speed 3 and cap 8 give (8-3)/25
            // = 0.2 s. A negative result means the cap is already passed.
            accelerationTime = (riseSpeed - speedInAccelerationDirection) / riseAcceleration.magnitude;
            if (accelerationTime < 0) accelerationTime = 0;
            this.riseSpeed = speed + riseAcceleration * accelerationTime;
            // End of the acceleration piece, where the linear piece starts.
            riseSpeedStartPosition = startPosition + startSpeed * accelerationTime +
                                     riseAcceleration * 0.5f * accelerationTime * accelerationTime;
        }
    }
}
