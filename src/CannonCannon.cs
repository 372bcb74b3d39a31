/*
 * Runs a looping conveyor of generated cannons along Direction. Each fixed tick, AtTime places
 * every cannon at a distance derived from time. It activates the cannons within the track length,
 * breaks those that just left it, and sets each active cannon's attenuation and start times from
 * its Sequence slot. Init sizes the bounds and places the End marker, then InitializeOnStart
 * collects the cannons and registers the tick.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

[ExecuteInEditMode]
public class CannonCannon : CannonContainer {
    public float Separation = 10f;
    public float Length = 100f;
    public float Speed = 1f;
    public float NoGravityTime = 0.3f;

    public float FullAttenuationDistance;
    public float PartialAttenuationDistance;
    public float EndPartialAttenuationDistance;
    public float EndFullAttenuationDistance;

    public Direction Direction;
    public float StartTime;

    Transform end;

    protected virtual float GetLength() {
        return Length;
    }

    /// <summary>
    /// Reuses or creates a child named End and places it GetLength units along Direction.
    /// </summary>
    void UpdateEnd() {
        end = transform.FindChild("End");
        if(end == null) {
            GameObject go = new GameObject("End");
            end = go.transform;
            end.parent = transform;
            end.localPosition.Set(0, 0, 0);
        }
        end.localPosition = Util.DirectionToVector(Direction) * GetLength();
    }

    void hideAll(GameObject gameObject) {
        gameObject.hideFlags = HideFlags.DontSave;
        foreach(Transform t in gameObject.transform) {
            hideAll(t.gameObject);
        }
    }

    public override void Init() {
        base.Init();       
        
        // The box is centred halfway along the track with 50 units of slack, and it must be set
        // before InitializeOnStart copies it into the mesh.
        bounds = new Bounds(transform.position + Util.DirectionToVector(Direction) * (Length/2), new Vector3(Length + 50, 40, 2));
        UpdateEnd();
        InitializeOnStart();
    }

    public override void AtTime(float time) {
        time -= StartTime;
        if (cannons == null || cannons.Count == 0) {
            UpdateCannonList();
        }

        // The loop is one Separation per cannon. For example, 4 cannons, Separation 10, Speed 1
        // and time 95 give a loop of 40 and a first cannon at 15. The previous tick's distance is
        // found the same way for the crossing tests.
        float lineLength = cannons.Count * Separation;
        float cannonDistance = Mathf.Repeat(time * Speed, lineLength);
        float lastCannonDistance = Mathf.Repeat((time - GameTime.FixedDelta) * Speed, lineLength);

        int sequenceIndex = 0;

        foreach (GameObject g in cannons) {
            // Equals (cannonDistance - time*Speed)/Separation plus 0.1 against rounding just under
            // an integer. It stays fixed between wraps and drops by the cannon count on each wrap,
            // so with the numbers above, cannons at 15, 25, 35 and 5 get -8, -7, -6 and -9.
            int cannonNumber = Mathf.FloorToInt((cannonDistance/Speed - time) * Speed/Separation + 0.1f);

            // A cannon breaks on the tick it leaves the track: it was inside last tick and is now
            // past the end or has wrapped round.
            if (lastCannonDistance < GetLength()) {
                if(cannonDistance >= GetLength() || cannonDistance < lastCannonDistance) {
                    g.GetComponent<Cannon>().Break();
                }
            }
            if (cannonDistance < GetLength()) {
                Cannon cannon = g.GetComponent<Cannon>();
                cannon.Activate();

                // Attenuation is 1 near the start, falls linearly to 0 over
                // PartialAttenuationDistance, is 0 mid-track, and rises back to 1 before the end.
                // For example, Full 10 and Partial 20 at distance 20 give (30-20)/20 = 0.5.
                float fullDist = FullAttenuationDistance + PartialAttenuationDistance;
                float endFullDist = EndFullAttenuationDistance + EndPartialAttenuationDistance ;
                if(cannonDistance < FullAttenuationDistance) {
                    cannon.Translation.Attenuation = 1;
                } else if(cannonDistance < fullDist) {
                    cannon.Translation.Attenuation = (fullDist - cannonDistance ) / PartialAttenuationDistance;
                } else if(cannonDistance > GetLength() - EndFullAttenuationDistance) {
                    cannon.Translation.Attenuation = 1;
                } else if(cannonDistance > GetLength() -  endFullDist) {
                    cannon.Translation.Attenuation = 1 - (GetLength() - EndFullAttenuationDistance - cannonDistance ) / EndPartialAttenuationDistance;
                } else {
                    cannon.Translation.Attenuation = 0;
                }
                // Floor rounds negatives down, so cannon number -8 with 3 Sequence entries gives
                // period -3.
                int periodNumber = Mathf.FloorToInt((float)cannonNumber / Sequence.Length);

                float rotationStartTime = 0f;
                if (Sequence[sequenceIndex].RotationStartTimeIncrement != 0) {
                    rotationStartTime = Sequence[sequenceIndex].RotationStartTimeIncrement * periodNumber;
                }
                if (Sequence[sequenceIndex].RotationStartTime != 0) {
                    rotationStartTime += Sequence[sequenceIndex].RotationStartTime;
                }
                // Written only when non-zero, so a zero sum keeps the cannon's existing rotation
                // start time.
                if (rotationStartTime != 0) {
                    cannon.Rotation.StartTime = rotationStartTime;
                }
                cannon.Translation.StartTime = Sequence[sequenceIndex].TranslationStartTimeIncrement * periodNumber;
                cannon.Translation.StartTime += Sequence[sequenceIndex].TranslationStartTime;
               
            }
            updateTransform(g.transform, cannonDistance);

            cannonDistance = (Separation + cannonDistance) % lineLength;
            lastCannonDistance = (Separation + lastCannonDistance) % lineLength;

            // Sequence must have at least one entry, or this modulo divides by zero.
            sequenceIndex = (sequenceIndex + 1) % Sequence.Length;
        }

    }

    protected virtual void updateTransform(Transform t, float newDistance) {
        t.localPosition = Util.DirectionToVector(Direction) * newDistance;
    }
}
