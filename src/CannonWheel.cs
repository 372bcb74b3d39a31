/*
 * Rotates a wheel of cannons about its local axis from game time, either continuously or in eased
 * discrete steps. In play mode it can make one cannon at a time the checkpoint. When Speed is
 * zero, AtTime leaves the rotation alone, which lets the wheel physics take over.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public enum RotationDirection {
    Clockwise = 1,
    Anticlockwise = -1
}

[ExecuteInEditMode]
public class CannonWheel : CannonContainer {
    public int CannonCount = 10;
    public float Radius = 100;
    public float Speed = 1;
    public RotationDirection direction = RotationDirection.Anticlockwise;
    public float StartTime;

    public bool IsCheckpoint;
    public bool HasCheckpointFlag = true;
    public MovementMode MovementMode = MovementMode.Continuous;
    public int DiscreteSteps = 8;
    public float DiscreteStillTime = 0.1f;

    protected override void Start() {
        base.Start();

        bounds = new Bounds(transform.position, new Vector3(Radius, Radius, 0));
        InitializeOnStart();

        if(Application.isPlaying && IsCheckpoint) {
            // Each handler gets its own copy of the cannon. Entering any cannon clears the
            // checkpoint flag on all the others, and a cannon already holding BulletBoy is treated
            // as entered.
            foreach (var cannon in cannons) {
                GameObject cannonCapture = cannon;
                cannon.GetComponent<Cannon>().OnEnter += () => Enter(cannonCapture);
                if (cannon.GetComponent<Cannon>().Cannoneer is BulletBoy) {
                    Enter(cannon);
                }
            }
        }
    }

    void Enter(GameObject enterCannon) {
        foreach (var cannon in cannons) {
            if (cannon != enterCannon) {
                cannon.GetComponent<Cannon>().IsCheckpoint = false;
            }
        }
    }

    public override void AtTime(float time) {
        if(Speed == 0) {
            return;
        }

        time -= StartTime;

        if (MovementMode == MovementMode.Discrete) {
            // A full turn is split into DiscreteSteps segments of segmentLength seconds. For
            // example, Speed π/2, 8 steps and still time 0.1 give 0.5 s per 45° step, easing for
            // 0.4 s and then holding for 0.1 s.
            float segmentLength = (2*Mathf.PI)/Speed/DiscreteSteps; 
            time -= DiscreteStillTime / 2;

            // Make sure we are at a good value
            float t1 = -Speed * (Mathf.Floor(time / segmentLength) * segmentLength) * (int)direction / Mathf.PI * 180f;
            float t2 = -Speed * (Mathf.Floor(time / segmentLength) * segmentLength + segmentLength) * (int)direction / Mathf.PI * 180f;
            // The C# remainder keeps the sign, so negative time is first lifted above zero; t1 and
            // t2 were already taken via Floor.
            while (time <= 0) {
                time += segmentLength;
            }
            time = time % segmentLength;

            if (time > segmentLength - DiscreteStillTime) {
                transform.localRotation = Util.AngleToQuaternion(t2); 
            } else {
                float t = time / (segmentLength - DiscreteStillTime);
                t = Tween.CubicEaseInOut(t, 0, 1, 1);
                transform.localRotation = Util.AngleToQuaternion(Mathf.LerpAngle(t1, t2, t));
            }
        } else {
            // Speed is in radians per second and is converted to degrees for the rotation.
            transform.localRotation = Util.AngleToQuaternion(-Speed * time * (int)direction / Mathf.PI * 180);
        }
    }
}
