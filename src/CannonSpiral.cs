/*
 * Uses the same looping conveyor timing as the straight version, but lays each cannon on a helix
 * around the object. Distance along the loop becomes an angle on a circle of Radius and a height
 * of one tenth of the distance. Setup runs in Start.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

[ExecuteInEditMode]
public class CannonSpiral : CannonContainer {
    public float Separation = 10f;
    public float Radius = 40f;
    public float VerticalSpread = 5f;
    public float Length = 100f;
    public float Speed = 1f;
    public float NoGravityTime = 0.3f;

    public Direction Direction;
    public float StartTime;

    Transform end;

    void UpdateEnd() {
        end = transform.FindChild("End");
        if (end == null) {
            GameObject go = new GameObject("End");
            end = go.transform;
            end.parent = transform;
            end.localPosition.Set(0, 0, 0);
        }
        end.localPosition = Util.DirectionToVector(Direction) * Length;
    }

    void hideAll(GameObject gameObject) {
        gameObject.hideFlags = HideFlags.DontSave;
        foreach (Transform t in gameObject.transform) {
            hideAll(t.gameObject);
        }
    }

    protected override void Start() {
        base.Start();

        bounds = new Bounds(transform.position + Util.DirectionToVector(Direction) * (Length / 2), new Vector3(Length + 50, 40, 2));
        UpdateEnd();
        InitializeOnStart();
    }

    public override void AtTime(float time) {
        // Loop length and the break and activate tests follow the straight conveyor, with Length
        // as the fixed track length.
        time -= StartTime;
        if (cannons == null || cannons.Count == 0) {
            UpdateCannonList();
        }

        float lineLength = cannons.Count * Separation;
        float cannonDistance = Mathf.Repeat(time * Speed, lineLength);
        float lastCannonDistance = Mathf.Repeat((time - GameTime.FixedDelta) * Speed, lineLength);
        int sequenceIndex = 0;

        foreach (GameObject g in cannons) {
            // Constant per cannon between wraps, and it drops by the cannon count at each wrap.
            int cannonNumber = Mathf.FloorToInt((cannonDistance / Speed - time) * Speed / Separation + 0.1f);

            if (lastCannonDistance < Length) {
                if (cannonDistance >= Length || cannonDistance < lastCannonDistance) {
                    g.GetComponent<Cannon>().Break();
                }
            }
            if (cannonDistance < Length) {
                Cannon cannon = g.GetComponent<Cannon>();
                cannon.Activate();
                int periodNumber = Mathf.FloorToInt((float)cannonNumber / Sequence.Length);
                // Only the per-period increment sets the rotation start time here, and only when
                // non-zero; RotationStartTime itself is not added.
                if (Sequence[sequenceIndex].RotationStartTimeIncrement != 0) {
                    cannon.Rotation.StartTime = Sequence[sequenceIndex].RotationStartTimeIncrement * periodNumber;
                }
                cannon.Translation.StartTime = Sequence[sequenceIndex].TranslationStartTimeIncrement * periodNumber;
                cannon.Translation.StartTime += Sequence[sequenceIndex].TranslationStartTime;
            }

            // Arc length over radius gives the angle, so cannons Separation apart stay that far
            // apart around the circle. For example, Radius 40 and distance 62.8 give a quarter
            // turn at height 6.28.
            float angle = (cannonDistance / Radius) % (Mathf.PI * 2);
            g.transform.localPosition = new Vector3(Mathf.Cos(angle) * Radius, cannonDistance * 0.1f, Mathf.Sin(angle) * Radius);
            // Faces each cannon along the tangent and tilts it by atan(0.1), the slope that
            // matches the 0.1 rise per unit of distance.
            g.transform.localRotation = Quaternion.Euler(0, -angle * Mathf.Rad2Deg + 90, -Mathf.Atan(0.1f) * Mathf.Rad2Deg + 90);

            cannonDistance = (Separation + cannonDistance) % lineLength;
            lastCannonDistance = (Separation + lastCannonDistance) % lineLength;

            sequenceIndex = (sequenceIndex + 1) % Sequence.Length;
        }
    }
}
