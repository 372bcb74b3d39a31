/*
 * Computes closed-form ballistic motion and applies it to an object. ProjectileTrajectory holds
 * start position, velocity, start time and gravity, with an optional gravity-free phase, and
 * answers position and velocity for any time without stepping. ProjectileTranslation owns one
 * trajectory, which Fire starts. It samples the trajectory every Cannon-priority tick to place and
 * orient its transform, and restarts it from the current point when bouncing off a Bouncer.
 */
using UnityEngine;

public class ProjectileTrajectory
{
    public Vector3 speed;
    public Vector3 position;
    Vector3 _gravity;
    public Vector3 startPosition;
    public Vector3 startSpeed = Vector3.zero;
    public float noGravityTime;
    public float startTime;

    /// <summary>
    /// Stored scaled by 50 and used that way in the motion formulas; the getter undoes the scaling,
    /// so a value read back can be passed to Start unchanged. Setting (0,-0.2,0) stores (0,-10,0).
    /// </summary>
    public Vector3 gravity
    {
        get
        {
            return _gravity / 50f;
        }
        set
        {
            _gravity = value * 50f;
        }
    }
    float _localTime;
    public float LocalTime
    {
        get { return _localTime; }
    }

    public void SetTime(float time)
    {
        _localTime = time - startTime;
        speed = SpeedAtTime(time);
        position = PositionAtTime(time);
    }

    public Vector3 SpeedAtTime(float time)
    {
        float t = time - startTime;
        // Velocity stays at startSpeed until noGravityTime, after which gravity acts only on the
        // time past that point.
        return t < noGravityTime ? startSpeed :  startSpeed + _gravity * (t- noGravityTime);
    }

    public Vector3 PositionAtTime(float time)
    {
        var t = time - startTime;
        // Straight line before noGravityTime; after it, the gravity term uses only the time
        // elapsed past that point, so position and velocity stay continuous at the switch.
        return t < noGravityTime ? startPosition + startSpeed * t : startPosition + startSpeed * t + _gravity / 2f * (t - noGravityTime) * (t - noGravityTime);
    }

    public float TimeToApex
    {
        get
        {
            // Time from start at which vertical speed reaches zero: a startSpeed.y of 5, a stored
            // gravity.y of -10 and a noGravityTime of 0.5 give 1.0.
            return startSpeed.y / - _gravity.y + noGravityTime;
        }
    }

    public void Start(Vector3 position, Vector3 speed, Vector3 gravity, float noGravityTime)
    {
        this.startPosition = position;
        this.startSpeed = speed;
        this.startTime = GameTime.FixedTime;
        this.noGravityTime = noGravityTime;
        this.gravity = gravity;
    }

    public ProjectileTrajectory Copy()
    {
        // The local time is not carried over into the copy.
        return new ProjectileTrajectory()
        {
            speed = speed,
            position = position,
            _gravity = _gravity,
            startPosition = startPosition,
            startSpeed = startSpeed,
            noGravityTime = noGravityTime,
            startTime = startTime,

        };
    }

    public override string ToString()
    {
        return string.Format("[ProjectileTrajectory: startPosition=({0}, {1}, {2}), startSpeed=({3}, {4}, {5}), startTime={6}]",startPosition.x,startPosition.y,startPosition.z,startSpeed.x,startSpeed.y,startSpeed.z,startTime);
    }
}
public class ProjectileTranslation : BaseMonoBehaviour
{
    ProjectileTrajectory trajectory = new ProjectileTrajectory();

    public Vector3 LocalRotation;

    public bool Bounce;
    public Vector3 BounceDirAdd = Vector3.zero;

    protected override void Start()
    {
        base.Start();
        LocalTickerAdd(TickerPriority.Cannon, Tick);
    }

    protected virtual void Tick()
    {
        transform.position = trajectory.PositionAtTime(GameTime.FixedTime);

        var speed = trajectory.SpeedAtTime(GameTime.FixedTime);

        transform.rotation = Quaternion.FromToRotation(Vector3.right, speed);
        // For leftward velocity, this rolls the object 180 degrees about its local X, the travel
        // direction.
        if (speed.x < 0)
        {
            transform.rotation = transform.rotation * Quaternion.AngleAxis(180, Vector3.right);
        }

        transform.rotation = transform.rotation * Quaternion.Euler(LocalRotation);

    }

    public virtual void Fire(float startTime, Vector3 speed, Vector3 gravity, float noGravityTime = 0)
    {
        trajectory.Start(transform.position, speed, gravity, noGravityTime);
        // Start stamps the current fixed time, and this line overwrites it with the caller's time.
        trajectory.startTime = startTime;
    }

    void OnCollisionEnter(Collision  collision)
    {
        if (collision.collider.GetComponent<Bouncer>() && Bounce)
        {
            // Reflect gives the same result for either sign of the normal. Restarting from here
            // keeps the gravity, because the getter unscales it for the setter, and begins a new
            // gravity-free phase.
            var dir = Vector3.Reflect(trajectory.SpeedAtTime(GameTime.FixedTime), -collision.contacts[0].normal);
            trajectory.Start(transform.position, dir, trajectory.gravity, trajectory.noGravityTime);
        }
    }
}
