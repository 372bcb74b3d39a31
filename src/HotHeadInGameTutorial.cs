/*
 * Shows the drill-head hint once when BulletBoy enters on the level just before
 * EnableDrillHeadLevel with the power-up enabled, and hides it on every exit. Checkpoint reset
 * hides the hint and re-arms it.
 */
using UnityEngine;

public class HotHeadInGameTutorial : BaseMonoBehaviour
{
	private bool played;

	public override void CheckpointReset()
	{
		base.CheckpointReset();

		Gui2.RunOnInstance(this, () => { Gui2.Instance.DrillHeadHintView.Hide(); });
		played = false;
	}

	void OnTriggerEnter(Collider other)
	{
		if (Cannoneer.FromCollider(other) != BulletBoy)
			return;
		if (Runner.Instance.LoadLevel != GameVars.EnableDrillHeadLevel - 1 || !PowerUpManager.Instance.DrillHead.Enabled || played)
			return;
		played = true;

		Gui2.Instance.DrillHeadHintView.ShowAnimated();
	}

	void OnTriggerExit(Collider other)
	{
		if (Cannoneer.FromCollider(other) != BulletBoy)
			return;

		Gui2.Instance.DrillHeadHintView.HideAnimated();
	}
}
