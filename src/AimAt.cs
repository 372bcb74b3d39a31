/*
 * Points a cannon at the transform who so that its shot reaches it. Update calls Aim when this
 * object moves, or when the target moves in the editor outside play mode, and then records both
 * positions. Aim first turns the cannon straight at the target through OuterLookAt. It then tilts
 * the firing direction toward world up in small steps and simulates a ProjectileTrajectory at each
 * step. It stops at the first direction whose shot is at or above the target's height when it has
 * covered the target's horizontal distance.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AimAt : MonoBehaviour 
{
  public Transform who;

  [HideInInspector]
  [SerializeField]
  Vector3 lastLockedPosition;

  [HideInInspector]
  [SerializeField]
  Vector3 lastSelfPosition;
  
  public void Aim()
  {
    Cannon cannon = GetComponent<Cannon>();
    OuterLookAt(who.position);

    Vector3 dir = transform.rotation * cannon.Rotation.LogicAtTime(0) * Vector3.up;

    Debug.DrawLine(transform.position, transform.position + dir * 20, new Color(1.0f, 0.0f, 0.0f));

    ProjectileTrajectory trajectory = new ProjectileTrajectory();

    int iterations    = 100000;
    // Spreads the whole angle to straight up over the iterations, so a 45 degree start gives steps
    // of 0.00045 degrees.
    float dir_inc   = Vector3.Angle(dir, Vector3.up) / iterations;

    for (int i = 0; i < iterations; i++ )
    {
      if (Vector3.Angle(dir, Vector3.up) < 0.01f)
        break;

      trajectory.Start(transform.position, cannon.FireSpeed * dir, cannon.FireGravity, cannon.NoGravityTime);

      float time = timeToReachPoint(trajectory, who.position);

      if (trajectory.PositionAtTime(time).y + 0.01 > who.position.y)
      {
        OuterLookAt(transform.position + dir);
        Debug.DrawLine(transform.position, transform.position + dir * 20);
        return;
      }
      // RotateTowards takes its step in radians.
      dir = Vector3.RotateTowards(dir, Vector3.up, dir_inc * Mathf.Deg2Rad, Mathf.PI);
    }
  }
  
  private void OuterLookAt(Vector3 position)
  {
    Cannon cannon = GetComponent<Cannon>();

    transform.rotation = Quaternion.identity;
    Quaternion cached = cannon.ActualTransform.rotation;
    // Points the child's forward at the position, and the 90 degree turn about its right axis then
    // brings its up axis onto it. The parent takes the difference and the child's own rotation is
    // put back.
    cannon.ActualTransform.LookAt(position, Vector3.forward);
    cannon.ActualTransform.RotateAround(cannon.ActualTransform.position, cannon.ActualTransform.right, 90);

    Quaternion relative = cannon.ActualTransform.rotation * Quaternion.Inverse(cached);
    cannon.ActualTransform.rotation = cached;
    transform.rotation = relative;
  }
  
  void Update() 
  {
    if (who == null)
      return;

    if (
          (
            Application.isEditor && !Application.isPlaying &&
            Vector3.Distance(lastLockedPosition, who.position) > 0.01
          )
        ||  Vector3.Distance(lastSelfPosition  , transform.position) > 0.01
       )
    {
      Aim();
      lastLockedPosition = who.position;
      lastSelfPosition   = transform.position;
    }


  }
  
  float timeToReachPoint(ProjectileTrajectory trajectory, Vector3 position)
  {
    Vector3 startSpeedXZ = trajectory.startSpeed;
    startSpeedXZ.y = 0;

    Vector3 deltaPositionXZ = position - trajectory.startPosition;
    deltaPositionXZ.y = 0;

    return deltaPositionXZ.magnitude / startSpeedXZ.magnitude;
  }
}
