/*
 * Makes a dog jump in a repeating cycle. Each Cannon tick maps game time plus Delay into Period,
 * keeps the dog grounded for Wait seconds, and starts the Prejump clip just before the jump ends
 * that wait. It then moves the inner transform along a parabola with the Jump clip and sound. Die
 * freezes the dog, and CheckpointReset clears its flags. While bite is set, each late fixed update
 * pins BulletBoy's ragdoll chest at the dog plus GrabOffset.
 */
using UnityEngine;

public class Dog : BaseMonoBehaviour {
	public float Period = 2, Gravity = 20, Delay;
	public float Wait = 0.3f;
	public Vector3 GrabOffset = new Vector3(0,0,-5);
	bool died, bite;
	bool playedJump;
	public AudioClip JumpClip, CatchClip;
	bool bitefloor;

	private Animation innerAnimation;
	private Transform actualTransform;

	/// <summary>
	/// The child named "Transform" is found lazily and cached; the result is null if no such child
	/// exists.
	/// </summary>
	public Transform ActualTransform {
		get {
			if (actualTransform == null) {
				foreach (Transform child in transform) {
					if (child.name == "Transform") {
						actualTransform = child;
						break;
					}
				}
			}
			return actualTransform;
		}
	}

	void ReturnOnFixedUpdate () {
		if (bite) {
			var chest = BulletBoy.FindChild ("RagdollBB").FindChild ("Chest");
			chest.GetComponent<Rigidbody> ().angularDrag = 99999;
			chest.transform.position = ActualTransform.position + GrabOffset;
		}
	}

	protected override void Start () {
		base.Start ();
		LocalTickerAdd (TickerPriority.Cannon, Tick);
		SceneTicker.Ticker.LateFixedUpdate += ReturnOnFixedUpdate;
	}

	public override void CheckpointReset ()
	{
		base.CheckpointReset ();
		died = false;
		bite = false;
		bitefloor = false;
	}

	public void Die () {
		died = true;
	}
	
	public void Tick () {
		if (!enabled) return;
		if (died) return;
		if (!gameObject.activeInHierarchy) return;
		float t = ((GameTime.FixedTime + Delay) % Period);

		if (innerAnimation == null) {
			innerAnimation = GetComponentInChildren<Animation>();
		}

		var prejump = innerAnimation.GetClip("Prejump");
		// Prejump starts when t is within one clip length before Wait, so it ends as the jump
		// begins.
		if (prejump != null && t > Wait - prejump.length && t <= Wait) {
			innerAnimation.Play("Prejump");
		}

		if (t <= Wait) {
			playedJump = false;
			ActualTransform.localPosition = Vector3.zero;
			return;
		}
		t -= Wait;

		// While biting, the jump runs only for the first half period, and after that bitefloor
		// stops further jumps.
		if (!bite || t <= Period / 2) {
			if (!bitefloor) {
				var jump = innerAnimation.GetClip("Jump");
				if (jump != null && !playedJump) {
					playedJump = true;
					var animationState = innerAnimation["Jump"];
					// The clip speed is set so the Jump animation spans the whole airborne time of
					// Period - Wait.
					animationState.speed = jump.length / (Period - Wait);
					innerAnimation.Play("Jump");
					GetComponent<AudioSource>().clip = JumpClip;
					GetComponent<AudioSource>().Play();
				}

				Jump (t);
			}
		} else {
			bitefloor = true;
		}
	}

	void Jump (float t) {
		// The launch speed makes y come back to 0 at t = Period - Wait. With Gravity 20, Period 2
		// and Wait 0.3, the speed is 17 and the peak is y = 7.225 at t = 0.85.
		var speed = Gravity / 2 * (Period - Wait);
		var y = -Gravity / 2 * t * t + speed * t;
		if (y > 0) {
			ActualTransform.localPosition = new Vector3 (0, y, 0);;
		}
	}

	public void OnTriggerEnter (Collider other) {
	}
}
