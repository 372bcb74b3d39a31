/*
 * Runs the button that opens the character-select view, with a new marker and a first-time
 * tutorial. Show sets the marker from two save flags. Until the intro is saved as complete, Show
 * starts a coroutine that waits for this view and the menu camera. It then limits touches to this
 * button and shows a hint, and clears both once the select view opens or six seconds pass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerUpStoreButtonView : Gui2View
{
    public Gui2Button Button;
    public GameObject NewMarker;

    protected override void Start()
    {
        base.Start();
        NewMarker.SetActive(false);
        Button.Click = ShowStore;
    }

    private void ShowStore()
    {
        Gui2.Instance.CharacterSelectView.ShowAnimated();
    }

	public override void Show ()
	{
		base.Show ();
		// The marker stays on until the store has actually been opened, even after the tutorial
		// has run.
		if (!RunnerSaveGame.PowerUpStoreIntroComplete)
		{
			NewMarker.SetActive (true);
			RunCoroutine (Tutorial ());
		}
		else
		if (!RunnerSaveGame.PowerUpStoreOpened)
		{
			NewMarker.SetActive (true);
		}
		else
		{
			NewMarker.SetActive(false);
		}
	}

    private IEnumerator Tutorial()
    {
        KongregateAPI.GetAPI().Analytics.AddEvent("tutorial_step_ends", new Dictionary<string, object> {
                    {"tutorial_type", "powerups_menu"},
                    {"description", "Show powerups menu"},
                    {"step_number", 0},
                    {"is_final", false}
                });
        yield return TickerWait.ForSeconds(0.3f);
        while (!Visible || RunnerMenuCamera.Instance.Animating)
        {
            yield return TickerWait.ForUpdate();
        }
        // The flag is saved once the view is visible, so later Show calls skip the tutorial.
        RunnerSaveGame.PowerUpStoreIntroComplete = true;
        Gui2.Instance.OnlyTouchView = Button;
        Gui2.Instance.PowerUpStoreButtonTutorialView.ShowAnimated();

        var startTime = GameTime.FixedTime;
        // If the player never taps, the loop ends 6 seconds of fixed time after the hint appears,
        // and the touch limit is lifted anyway.
        while(!Gui2.Instance.CharacterSelectView.Visible && GameTime.FixedTime - startTime < 6f)
        {
            yield return TickerWait.ForUpdate();
        }
        Gui2.Instance.PowerUpStoreButtonTutorialView.HideAnimated();
        Gui2.Instance.OnlyTouchView = null;
        KongregateAPI.GetAPI().Analytics.AddEvent("tutorial_step_ends", new Dictionary<string, object> {
                    {"tutorial_type", "powerups_menu"},
                    {"description", "Show powerups menu"},
                    {"step_number", 1},
                    {"is_final", true}
                });
    }
}
