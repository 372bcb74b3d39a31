/*
 * Spins the generated center each tick so the Target follows the radius point around the circle
 * once per Period, with the sign set by Direction.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CircleTranslation : CircleBasedTranslation
{
    public enum RotationDirection
    {
        clockwise = 1, counterClockwise = -1
    }

    public RotationDirection Direction = RotationDirection.clockwise;

    float startDelta;
    public override void Init ()
    {
        base.Init();
        startDelta = GameTime.FixedDelta;
    }

    public override void Tick()
    {
        base.Tick();
        if (centerReference == null || Target == null)
            return;
        // FixedTime / startDelta counts fixed steps, so with a 0.02 step, Period 3 and time 1.5
        // the angle is 2.4 × 75 = 180 degrees, times the Direction sign.
        centerReference.transform.rotation = Quaternion.AngleAxis(increment * (int)this.Direction * GameTime.FixedTime / startDelta, Vector3.back);
        Target.position = radiusReference.transform.position;
    }

}
