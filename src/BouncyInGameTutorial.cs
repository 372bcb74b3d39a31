/*
 * Shows the bouncy hint when BulletBoy enters this trigger on the level just before
 * EnableBounceLevel with the power-up enabled, and hides it on exit. Checkpoint reset hides the
 * hint and clears both flags.
 */
using UnityEngine;

public class BouncyInGameTutorial : BaseMonoBehaviour
{
	/// <summary>
	/// Static, so these flags are shared by every instance: one show and one hide per checkpoint
	/// across all such triggers.
	/// </summary>
	private static bool hidden;
	private static bool played = false;

	public override void CheckpointReset()
	{
		base.CheckpointReset();

		Gui2.RunOnInstance(this, () => { Gui2.Instance.BouncyHintView.Hide(); });
		played = false;
		hidden = false;
	}

	void OnTriggerEnter(Collider other)
	{
		if (Cannoneer.FromCollider(other) != BulletBoy)
			return;
		if (Runner.Instance.LoadLevel != GameVars.EnableBounceLevel - 1 || !PowerUpManager.Instance.Bouncy.Enabled || played)
			return;
		played = true;

		Gui2.Instance.BouncyHintView.ShowAnimated();
	}

	void OnTriggerExit(Collider other)
	{
		if (Cannoneer.FromCollider(other) != BulletBoy)
			return;
		if (hidden)
			return;

		Gui2.Instance.BouncyHintView.HideAnimated();
		hidden = true;
	}
}
