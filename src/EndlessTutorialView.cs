/*
 * Points the player at the endless button once, when endless mode is enabled and the tutorial is
 * not yet done. The tutorial is marked complete as soon as it starts, so leaving it midway does
 * not repeat it. After a short delay it waits for the endless button and the menu camera to be
 * ready. It then limits touch to that button and shows the hint until the button view hides or six
 * seconds pass.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EndlessTutorialView : Gui2View {
    public void DoTutorial() {
        if (!GameVars.EndlessEnabled || RunnerSaveGame.EndlessTutorialComplete)
            return;        
        RunCoroutine(Tutorial());
    }

    IEnumerator Tutorial() {
        KongregateAPI.GetAPI().Analytics.AddEvent("tutorial_step_ends", new Dictionary<string, object>() {
            { "tutorial_type", "endless" },
            { "description", "Show endless menu" },
            { "step_number", 0 },
            { "is_final", false },
        });

        RunnerSaveGame.EndlessTutorialComplete = true;

        yield return TickerWait.ForSeconds(0.3f);

        while (!Gui2.Instance.EndlessButtonView.Visible || !RunnerMenuCamera.Instance.CanInteract)
            yield return TickerWait.ForUpdate();

        Gui2.Instance.OnlyTouchView = Gui2.Instance.EndlessButtonView.Button;
        ShowAnimated();

        var startTime = GameTime.FixedTime;
        // If startTime is 10.0, the hint hides at FixedTime 16.0 at the latest, or sooner once the
        // endless button view is no longer visible.
        while (Gui2.Instance.EndlessButtonView.Visible && GameTime.FixedTime - startTime < 6)
            yield return TickerWait.ForUpdate();
        HideAnimated();
        Gui2.Instance.OnlyTouchView = null;

        KongregateAPI.GetAPI().Analytics.AddEvent("tutorial_step_ends", new Dictionary<string, object>() {
            { "tutorial_type", "endless" },
            { "description", "Show endless menu" },
            { "step_number", 1 },
            { "is_final", true },
        });
    }
}
