/*
 * Keeps this object on a sphere around ProtectedObject and swings it toward the "BulletBoy" object
 * each tick, with eased angular motion. Tick measures the angle in degrees, and
 * QuadraticDeltaForDistance turns it into this tick's step, accelerating, cruising at Speed or
 * braking, using lastSpeed between calls.
 */
using UnityEngine;

public class CannonShield : MonoBehaviour {

    public Transform ProtectedObject;

    public float Speed = 150f;

    private float radius;

    private Transform bulletBoy;

    /// <summary>
    /// Angular speed in degrees per second carried between ticks; zero means at rest.
    /// </summary>
    private float lastSpeed;

    void Start() {
        bulletBoy = GameObject.Find("BulletBoy").transform;
        Ticker.GetTickerFor(gameObject).Add(TickerPriority.Cannon, Tick);
        // The starting distance to ProtectedObject becomes the fixed orbit radius.
        radius = (transform.position - ProtectedObject.position).magnitude;

    }

    void Tick() {
        var myVector    = (transform.position - ProtectedObject.position).normalized;
        var theirVector = (bulletBoy.position - ProtectedObject.position).normalized;

        var angle = Vector3.Angle(myVector, theirVector);
        if (angle < 0.01f) {
            return;
        }

        var delta = QuadraticDeltaForDistance(angle, Speed);

        // The fraction delta/angle turns the degree step into a Slerp factor.
        var newVector = Vector3.Slerp(myVector, theirVector, delta/angle);

        // Rescaling by radius keeps the shield on the sphere.
        transform.position = newVector * radius + ProtectedObject.position;

        transform.rotation = Quaternion.FromToRotation(Vector3.up, newVector);


    }

    float QuadraticDeltaForDistance(float distance, float MaxSpeed) {
        var accel                 = 0.5f;
        var epsilon               = 0.01f;

        if (distance <= epsilon) {
            lastSpeed = 0;
            return 0f;
        }

        // Degrees covered while ramping from rest to MaxSpeed over accel seconds, e.g. 0.5*150/2 =
        // 37.5.
        var min_speed                = accel*MaxSpeed/2f;
        //t = 2 * d/v0
        var timeToDecel              = distance*2f/lastSpeed;

        // Brakes only when close, moving, and able to stop within accel seconds; with lastSpeed 0
        // the division gives infinity, so this branch is skipped.
        if (distance < min_speed && lastSpeed >= 0.1f && timeToDecel <= accel) {
            var v0                 = lastSpeed;
            var t                  = distance * 2 / v0;

            // Constant deceleration stops exactly at the target: for d=10, v0=100, t=0.2, k=-250,
            // a 0.02 s step moves 1.9 degrees and leaves speed 80.
            var k                  = -v0 / 2f / t;

            var l                  = v0;
            lastSpeed              = 2f * k * GameTime.FixedDelta + l;
            return k * GameTime.FixedDelta * GameTime.FixedDelta + l * GameTime.FixedDelta;
        }

        if (lastSpeed < MaxSpeed) {
            // Maps the current speed back to elapsed ramp time; from rest with a 0.02 s step,
            // speed becomes 6 and the step moves 0.06 degrees.
            var v0                   = lastSpeed * accel / MaxSpeed;
            var t                    = (v0 + GameTime.FixedDelta);

            var k                    = MaxSpeed / 2f / accel;
            lastSpeed                = 2f * k * t;
            return k * (t*t - v0*v0);
        }

        return MaxSpeed * GameTime.FixedDelta;

    }
}
