/*
 * Shows a hint pointing at the event button and limits touch to that button. The hint stays until
 * the events screen opens or six seconds pass. It then hides the hint and restores touch to all
 * views.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EventTutorialView : Gui2View {
    public IEnumerator ShowTutorial() {
        Gui2.Instance.OnlyTouchView = Gui2.Instance.EventButtonView.Button;
        ShowAnimated();

        var startTime = GameTime.FixedTime;
        while (GameTime.FixedTime - startTime < 6 && RunnerMenu.Instance.CurrentScreen != RunnerMenu.Screen.Events)
            yield return TickerWait.ForUpdate();
        HideAnimated();
        Gui2.Instance.OnlyTouchView = null;
    }
}
