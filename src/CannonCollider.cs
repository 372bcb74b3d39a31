/*
 * Plays the Hit animation when a trigger it touches belongs to an obstacle, and looks up the
 * Cannon on its parent once, then caches it.
 */
using UnityEngine;

public class CannonCollider : MonoBehaviour {
    
    Cannon cannon;
    public Cannon Cannon {
        get {
            if(cannon == null) {
                cannon = transform.parent.GetComponent<Cannon>();
            }
            return cannon;
        }
    }

    void OnTriggerEnter(Collider other) {
        if (Obstacle.IsObstacle(other.gameObject)) {
            this.PlayAnimation("Hit");
        }
    }
}
