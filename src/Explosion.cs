/*
 * Holds child rigidbodies frozen until Explode releases them and pushes them outward. The push
 * comes from an ExplosionCenter child if one exists, else from this object.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {
    public float Force = 500f;
    public float Radius = 500f;

    void Start() {
        foreach (var rb in GetComponentsInChildren<Rigidbody>()) {
            rb.isKinematic = true;
        }
    }
    public void Explode() {
        var pos = transform.position;
        var center = GetComponentInChildren<ExplosionCenter>();
        if (center != null) {
            pos = center.transform.position;
        }
        foreach (var rb in GetComponentsInChildren<Rigidbody>()) {
            // Each call releases and pushes again, so repeated triggers add more force.
            rb.isKinematic = false;
            rb.AddExplosionForce(Force, pos, Radius);
        } 
    }
}
