using UnityEngine;

/// <summary>
/// Holder of a cannon that drops away once the cannon has fired; a checkpoint reset puts it back.
/// </summary>
public class CannonFall : BaseMonoBehaviour {
	public float Delay = 0.3f;
	public float Gravity = 20;

	Cannon cannon;
	float fallStartTime = float.MaxValue;

	public override void Init() {
		base.Init();
		cannon = GetComponentInChildren<Cannon>(true);
		cannon.Fired += (sender, e) => fallStartTime = GameTime.FixedTime + Delay;
		LocalTickerAdd(TickerPriority.CannonCannon, Tick);
	}

	/// <summary>
	/// RunnerSection may call this before Init, when the start position is not known yet.
	/// </summary>
	public override void CheckpointReset() {
		if (cannon != null) {
			base.CheckpointReset();
		}
		fallStartTime = float.MaxValue;
	}

	void Tick() {
		float t = GameTime.FixedTime - fallStartTime;
		if (t > 0) {
			transform.localPosition = startPosition + Vector3.down * (Gravity / 2 * t * t);
		}
	}
}
