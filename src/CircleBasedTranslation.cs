/*
 * Builds a pivot pair for circular motion, a GeneratedCenter child of this object and a
 * GeneratedRadius child offset from it. Subclasses rotate the center and follow the radius point
 * from a Tick that Init registers at Cannon priority.
 */
using UnityEngine;

public abstract class CircleBasedTranslation : BaseMonoBehaviour
{

    public Transform Target;
    public float Radius;
    public float StartAngle;
    public float Period = 3f;
    protected float increment;
    protected float scalarRadius;
    protected Vector3 reference;
    protected GameObject centerReference;
    protected GameObject radiusReference;

    public override void CheckpointReset()
    {
    }

    protected override void Start()
    {
        base.Start();

        // Reusing existing generated children keeps repeated Start calls from stacking new pivots;
        // the reuse path expects GeneratedRadius under GeneratedCenter.
        var gen = transform.FindChild("GeneratedCenter");
        if (gen == null)
        {
            centerReference = new GameObject("GeneratedCenter");
            radiusReference = new GameObject("GeneratedRadius");
            centerReference.transform.parent = transform;
            radiusReference.transform.parent = centerReference.transform;
        }
        else
        {
            centerReference = gen.gameObject;
            radiusReference = gen.FindChild ("GeneratedRadius").gameObject;
        }


        centerReference.transform.localRotation = Quaternion.identity;
        centerReference.transform.localPosition = Vector3.zero;
        // Puts the radius point Radius units out, rotated StartAngle degrees about Z from +X:
        // StartAngle 90 and Radius 2 give (0,2,0).
        radiusReference.transform.localPosition = Quaternion.AngleAxis(StartAngle, Vector3.forward) * Vector3.right * Radius;

        // Degrees per fixed step for one full turn per Period: a fixedDeltaTime of 0.02 and a
        // Period of 3 give 2.4.
        increment = 360 * Time.fixedDeltaTime / Period;

    }

    public override void Init()
    {
        base.LocalTickerAdd(TickerPriority.Cannon, Tick);
    }

    protected void initValues()
    {
    }

    public virtual void Tick()
    {
    }


    public virtual float Angle
    {
        get { return 360; }
    }

}
