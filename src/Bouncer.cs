/*
 * Registers each Bouncer in a static map keyed by its GameObject so that callers can look it up by
 * object. Start also moves the object to the Bounce layer, and Trigger forwards to an optional
 * AnimationTrigger.
 */
using System.Collections.Generic;
using UnityEngine;


public class Bouncer:MonoBehaviour {

	private static Dictionary<GameObject, Bouncer> bouncers = new Dictionary<GameObject, Bouncer>();
	AnimationTrigger animationTrigger;

	public float Angle = 0f;
	public bool Return = false;
	public bool YAxisBounce = false;
	public float MaxSpeed = 0f;
	public float Efficiency = 1f;
	public Vector3 AbsoluteBounceDirection = Vector3.zero;

	void Start () {
		// Dictionary.Add throws if one GameObject registers twice, for example with two Bouncers
		// on it.
		bouncers.Add (gameObject, this);
		animationTrigger = GetComponent<AnimationTrigger> ();
		gameObject.layer = LayerMask.NameToLayer ("Bounce");
	}
	void OnDestroy () {
		bouncers.Remove (gameObject);
	}

	public static Bouncer GetBouncer (GameObject gameObject) {
		Bouncer bouncer = null;
		bouncers.TryGetValue (gameObject, out bouncer);
		return bouncer;
	}

	public void Trigger () {
		if (animationTrigger) {
			animationTrigger.Trigger ();
		}
	}
}
