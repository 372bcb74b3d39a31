/*
 * Rocks this object between 0 and 180 degrees about the left axis. Each half cycle takes Speed
 * seconds, so a larger Speed is slower. Near each half boundary there is an eased flip spanning
 * Margin on each side.
 */
using UnityEngine;

public class Flipper : BaseMonoBehaviour {

    public float Speed = 1f;
    public float Margin = 0.1f;

	protected override void Start () {
        base.Start();
        LocalTickerAdd(TickerPriority.BeforeCannon, Tick);
	}

    void Tick() {
        // x runs from 0 to 2; floor 0 rests at 0 degrees and floor 1 rests at 180.
        var x       = (GameTime.FixedTime/Speed) % 2f;
        var floor = (int)x;
        if (x %1f < Margin) {
            // The ease input runs from 0 to 0.5 before a boundary and from 0.5 to 1 after it, so
            // both sides form one sweep. With Margin 0.1, x=0.95 and x=1.05 feed 0.25 and 0.75.
            var delta = x % 1f / Margin;
            delta = Tween.CubicEaseInOut(delta / 2f + 0.5f, 0, 1, 1);
            if (floor == 0) {
                transform.localRotation = Quaternion.AngleAxis((1-delta)*180f, Vector3.left);
            } else {
                transform.localRotation = Quaternion.AngleAxis(delta*180f, Vector3.left);
            }
        } else if (x %1f > 1-Margin) {
            var delta = (x % 1f - 1 + Margin) / Margin;

            delta = Tween.CubicEaseInOut(delta / 2f, 0, 1, 1);
            if (floor == 0) {
                transform.localRotation = Quaternion.AngleAxis(delta*180f, Vector3.left);
            } else {
                transform.localRotation = Quaternion.AngleAxis((1-delta)*180f, Vector3.left);
            }

        } else {
            transform.localRotation = Quaternion.AngleAxis(floor*180, Vector3.left);
        }
    }
}
