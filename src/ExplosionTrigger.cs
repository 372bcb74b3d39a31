/*
 * Any collider entering the trigger makes the parent's Explosion explode.
 */
using UnityEngine;

public class ExplosionTrigger : MonoBehaviour {
    void OnTriggerEnter(Collider other) {
        transform.parent.GetComponent<Explosion>().Explode();
    }
}
