using System.Collections;
using UnityEngine;

/// <summary>
/// Handles the logic for the checkpoint flags, which come up when you cross them.
/// </summary>
public class CheckpointFlag : BaseMonoBehaviour {
	/// <summary>
	/// The checkpoint prefab.
	/// </summary>
	public GameObject CheckpointPrefab;

	/// <summary>
	/// Checkpoint puff audio clip.
	/// </summary>
	public AudioClip RiseClip;

	/// <summary>
	/// The checkpoint object, we get it instantiated from the prefab.
	/// </summary>
	GameObject checkpoint;

	/// <summary>
	/// Gets sets in <see cref="Start"/> to avoid spending time on <see cref="GetComponent{T}()"/>.
	/// </summary>
	Cannon cannon;

	/// <summary>
	/// Where the flag pops up, relative from the cannon's "root" position.
	/// </summary>
	public Vector3 Offset = new Vector3(-0.15f, 0, 0.58f);

	protected override void Start() {
		base.Start();

		cannon = GetComponent<Cannon>();
	    if (cannon == null) {
            Debug.LogError("No Cannon found in CheckpointFlag's GameObject");
	        return;
	    }

		// Also runs when the player is already inside, because OnEnter would not fire again for
		// them.
		if (cannon.IsCheckpoint) {
		    cannon.OnEnter += EnterCannon;
		    if (cannon.Cannoneer == BulletBoy)
		        EnterCannon();
		}
	}

	/// <summary>
	/// When player enters cannon.
	/// </summary>
	private void EnterCannon() {
		// if some weird situation happens (when player goes back and forth?) and we run this code again, don't re-run
		// it but wait until reset occurs
		if (checkpoint != null || cannon == null || !cannon.IsCheckpoint)
			return;
        
	    // Returns early while a flag exists, so only one flag is created per reset.
	    checkpoint = Instantiate(CheckpointPrefab);
		UpdatePosition();
		checkpoint.transform.localRotation = Quaternion.AngleAxis(180, Vector3.up);

		// we need to run the coroutine in the scene instance so it doesn't disappear when cannon dies
		GlobalTicker.Run(Animate());

		// we need to update the position
		LocalTickerAdd(TickerPriority.AfterCannon, UpdatePosition);
	}

	/// <summary>
	/// Coroutine that does the "rise" animation followed by the "wave" animation, plays the sound aswell.
	/// </summary>
	/// <returns></returns>
	IEnumerator Animate() {
		GetComponent<AudioSource>().PlayOneShot(RiseClip);
		checkpoint.GetComponent<Animation>().PlayAnimation("Rise");
		yield return TickerWait.ForAnimation(checkpoint.GetComponent<Animation>());

		checkpoint.GetComponent<Animation>().PlayAnimation("Wave");
	}

	/// <summary>
	/// Update position in case the cannon is still following its trajectory before stopping.
	/// </summary>
	private void UpdatePosition() {
		// Follows ActualTransform every tick, so the flag tracks a cannon that is still moving.
		checkpoint.transform.position = cannon.ActualTransform.position + Offset;
	}

}
