/*
 * Forwards trigger entry and exit on this collider to the nearest Cannoneer above it in the
 * hierarchy, and offers a capsule-against-sphere overlap test. Start finds the owner once; while
 * none is found, trigger events are dropped and the Cannoneer property stays null.
 * Cannoneer.FromCollider reads that property to map a collider back to its character.
 */
using UnityEngine;

public class CannoneerCollider : BaseMonoBehaviour
{
    Cannoneer cannoneer;
    public Cannoneer Cannoneer
    {
        get
        {
            return this.cannoneer;
        }
    }

    protected override void Start()
    {
        Transform tr = transform.parent;
        // The search starts at the parent, so a Cannoneer on this object itself is not found.
        while(tr != null && tr.GetComponent<Cannoneer>() == null)
        {
            tr = tr.parent;
        }

        if (tr != null)
        {
            cannoneer = tr.GetComponent<Cannoneer>();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (cannoneer != null)
        {
            cannoneer.OnChildCollisionEnter(GetComponent<Collider>(), other);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (cannoneer != null)
        {
            cannoneer.OnChildCollisionExit(GetComponent<Collider>(), other);
        }
    }

    public bool CheckCollisionAgainstSpheres(out SphereCollider collider)
    {
        Vector3 p1, p2;
        float radius;

        // The cast in Capsule requires this collider to be a CapsuleCollider; any other type
        // throws InvalidCastException.
        this.Capsule(out p1, out p2, out radius);

        // The broad-phase sphere is centered on the segment midpoint, with the capsule radius plus
        // half the segment as its radius.
        Collider[] collisions = Physics.OverlapSphere((p1 + p2) / 2, radius + Vector3.Distance(p1, p2) / 2);

        collider = null;
        foreach (Collider cld in collisions)
        {
            SphereCollider sld = cld as SphereCollider;
            Vector3 scale = cld.transform.lossyScale;
            // Non-sphere colliders get radius 0 and are skipped. Sphere radii are scaled by the
            // largest absolute axis of lossyScale.
            float sphereRadius = sld ? sld.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z))) : 0;

            if (sld && this.CapsuleSphereCollision(sld.transform.TransformPoint(sld.center), sphereRadius, p1, p2, radius))
            {
                collider = sld;
                return true;
            }
        }

        return false;
    }

    private bool CapsuleSphereCollision(Vector3 sphere, float sphereRadius, Vector3 capsule1, Vector3 capsule2, float capsuleRadius)
    {
        float c = Vector3.Distance(capsule1, capsule2);
        // t is the sphere center's projection onto the axis, measured from capsule2. For ends
        // (0,1,0) and (0,-1,0) with the sphere at (1,0.5,0): c=2, t=1.5, and the closest axis
        // point (0,0.5,0) is 1 away.
        float t = Vector3.Dot(sphere - capsule2, (capsule1 - capsule2) / c);

        if (t <= 0)
        {
            return Vector3.Distance(sphere, capsule2) < (sphereRadius + capsuleRadius);
        }
        else if (t < c)
        {
            return Vector3.Distance(sphere, capsule2 + (capsule1 - capsule2) / c * t) < (sphereRadius + capsuleRadius);
        }
        else
        {
            return Vector3.Distance(sphere, capsule1) < (sphereRadius + capsuleRadius);
        }
    }

    private void Capsule(out Vector3 point1, out Vector3 point2, out float radius)
    {
        CapsuleCollider c = (CapsuleCollider)this.GetComponent<Collider>();

        // Each hemisphere center lies half the height minus the radius from the center; height 2
        // and radius 0.5 give 0.5. The local up axis is used whatever the collider's direction
        // setting.
        float offsetP = c.height / 2 - c.radius;

        Vector3 v = Vector3.up;

        point1 = c.transform.TransformPoint(c.center + v * offsetP);
        point2 = c.transform.TransformPoint(c.center - v * offsetP);
        radius = c.radius;
    }
}
