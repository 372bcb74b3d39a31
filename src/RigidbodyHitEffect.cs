/*
 * Plays hit effects for this rigidbody's collisions through HitEffectUtil. The first hit always
 * plays. Later hits need at least 0.1 s since the previous one and a relative speed of 8 or more.
 * With ForceFirstHit set, a hit plays at the object's own position on the second FixedUpdate if
 * nothing has hit yet.
 */
using UnityEngine;

public class RigidbodyHitEffect : MonoBehaviour{
    public GameObject HitEffect = null;
    public bool ForceFirstHit = true;

    /// <summary>
    /// If this is set before Start, a hit plays there at once, which also clears firstHit so the
    /// forced hit never fires.
    /// </summary>
    public Vector3? FirstHitPosition = null;
    public Collider  FirstHitCollider = null;
    float lastHit = 0;
	bool firstHit = false;
    bool firstFixedUpdate;

    void Start() {
		if (HitEffect == null) 
		{
			HitEffect = (GameObject)Instantiate(Resources.Load("HitEffect"));
		}
		HitEffect.SetActive(false);
		firstHit = true;
        firstFixedUpdate = true;

        if(FirstHitPosition != null) {
            PlayHit((Vector3)FirstHitPosition, FirstHitCollider);
        }
    }

    void FixedUpdate() {
        if(firstFixedUpdate) {
            firstFixedUpdate = false;
            return;
        }

        if(ForceFirstHit && firstHit) {
            PlayHit(transform.position, null);
        }
    }

    void OnCollisionEnter(Collision collision) {
        if(!firstHit) {
            if((Time.time - lastHit) < 0.1f || collision.relativeVelocity.magnitude < 8)
                return;
        }

        PlayHit(collision.contacts[0].point, collision.collider);
    }

    private void PlayHit(Vector3 point, Collider collider) {
        lastHit = Time.time;
		firstHit = false;
        HitEffectUtil.Play(HitEffect, collider, point);
    }
}
