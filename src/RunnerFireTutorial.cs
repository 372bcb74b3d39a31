/*
 * Shows the tap tutorial once BulletBoy is in this cannon while level 0 is not completed, keeping
 * it visible while input is enabled. It hides the tutorial when BulletBoy reaches a
 * RunnerEndCannon, input is disabled or the lose view is up. activeTutorial and end latch true and
 * are never cleared here. The tap button frame mirrors whether input is touching.
 */
using UnityEngine;

public class RunnerFireTutorial : BaseMonoBehaviour
{
	private Cannon cannon;
	
	private bool end;
	private bool activeTutorial;

	public override void Init()
	{
		base.Init();

		cannon = GetComponent<Cannon>();
		
		SceneTicker.Add(TickerPriority.AfterCannon, Tick);
	}

	public void Tick()
	{
		if (cannon != null && cannon.Cannoneer == BulletBoy && !RunnerSaveGame.GetLevel(0).Completed)
		{
			activeTutorial = true;
		}

		if (!activeTutorial)
			return;
		
		if (BulletBoy.CurrentCannon != null && BulletBoy.CurrentCannon.GetComponent<RunnerEndCannon>() != null)
		{
			end = true;
		}

		var input = BBInput.Instance;

		if (input.enabled && !end && !Gui2.Instance.LoseView.Visible && !Gui2.Instance.TapTutorialView.Visible)
		{
			Gui2.Instance.TapTutorialView.ShowAnimated();
		}
		else if ((!input.enabled || end || Gui2.Instance.LoseView.Visible)
			&& Gui2.Instance.TapTutorialView.Visible && !Gui2.Instance.TapTutorialView.Hiding)
		{
			Gui2.Instance.TapTutorialView.HideAnimated();
		}

		if (input.IsTouching)
		{
			Gui2.Instance.TapTutorialView.TapButton.GoToLastFrame("Down");
		}
		else
		{
			Gui2.Instance.TapTutorialView.TapButton.GoToFirstFrame("Down");
		}
	}
}
