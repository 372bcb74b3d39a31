/*
 * Fires obstacles through their ProjectileTranslation along the launcher's up axis at Speed, with
 * Gravity held off for NoGravityTime.
 */
using UnityEngine;

public class ObstacleLauncher : LauncherBase {

    public float NoGravityTime;

    public float Speed = 5;

    public Vector3 Gravity = new Vector3(0, -0.3f, 0);

    /// <summary>
    /// Left empty and does not call the base reset.
    /// </summary>
    public override void CheckpointReset()
    {

    }

    protected override void fireObstacle(GameObject obstacle, float startTime) {
        var translation = obstacle.GetComponent<ProjectileTranslation>();
        translation.LocalRotation = LaunchRotation;
        translation.Fire(startTime, transform.rotation * Vector3.up * Speed, this.Gravity, NoGravityTime);
    }
}
