/*
 * Sweeps the sibling Cannon's fire speed in a sawtooth from From toward To every Period, updating
 * it on a registered tick. In the editor it draws a gizmo at the current position of a shot fired
 * at FixedTime plus PreviewStartTime.
 */
using UnityEngine;

[ExecuteInEditMode]
public class VariableFireSpeed : BaseMonoBehaviour {


    Cannon cannon;
    public float From = 15;
    public float To = 20;
    public float Period = 2;
    public float StartTime = 0;
    public float PreviewStartTime = -1;

    protected override void Start () {
        base.Start();
        cannon = GetComponent<Cannon>();
	}

    public override void Init() {
        base.Init();
        LocalTickerAdd(TickerPriority.BeforeCannon, () => Tick());
    }


    public override void CheckpointReset() {
        
    }

    public void Tick() {
        if (cannon != null) {
            cannon.FireSpeed = getFireSpeedAtTime(GameTime.FixedTime);
        }
    }

    /// <summary>
    /// Rises linearly by (To-From)/Period per second and wraps back to From. For example, From 15,
    /// To 20 and Period 2 give 17.5 at t 1 and 15 at t 2. If From equals To, the float remainder by
    /// zero gives NaN.
    /// </summary>
    float getFireSpeedAtTime(float t) {
        float delta = To - From;
        float speed = delta / Period;
        return (t + StartTime) * speed % delta + From;
    }

    void OnDrawGizmos() {
        if (cannon == null) {
            return;
        }
        Tick();

        // With the default -1, the previewed shot was fired one second earlier, and the sphere
        // shows where it is now.
        float time = GameTime.FixedTime + PreviewStartTime;
        float fireSpeed = getFireSpeedAtTime(time);
        Vector3 startPosition = transform.position + cannon.Translation.AtTime(time);
        Vector3 startSpeed = transform.rotation * cannon.Rotation.LogicAtTime(time) * Vector3.up * fireSpeed;
        ProjectileTrajectory trajectory = new ProjectileTrajectory {
            startPosition = startPosition,
            startSpeed = startSpeed,
            startTime = time,
            noGravityTime = cannon.NoGravityTime,
            gravity = cannon.FireGravity,
        };

        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(trajectory.PositionAtTime(GameTime.FixedTime), 0.5f);
    }
}
