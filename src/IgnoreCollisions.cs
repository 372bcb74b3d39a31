using UnityEngine;

/// <summary>
/// At Start, turns off physics contact between this collider and each listed collider.
/// </summary>
public class IgnoreCollisions : MonoBehaviour {
    public Collider [] Colliders;

    void Start() {
        foreach (var col in Colliders) {
            Physics.IgnoreCollision(GetComponent<Collider>(), col);       
        }
    }
}
