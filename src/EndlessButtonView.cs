/*
 * Shows the endless-mode entry button only after level 1 is completed. It shows the working button
 * or the locked one depending on whether endless mode is enabled. Each click on the locked button
 * restarts the locked-message sequence from its start.
 */
using UnityEngine;
using Flux;

public class EndlessButtonView : Gui2View {
    public Gui2Button Button;
    public Gui2Button ButtonLocked;
    public FSequence LockedMessage;

    protected override void Start() {
        base.Start();
        Button.Click = () => RunnerMenu.Instance.ShowEndless();
        ButtonLocked.Click = () => {
            LockedMessage.gameObject.SetActive(true);
            LockedMessage.Stop();
            LockedMessage.Play();
        };
    }

    public override void Show() {
        // Returning before base.Show keeps the view hidden until level 1 is completed.
        if (!RunnerSaveGame.GetLevel(1).Completed)
            return;
        Button.gameObject.SetActive(GameVars.EndlessEnabled);
        ButtonLocked.gameObject.SetActive(!GameVars.EndlessEnabled);
        base.Show();
    }
}
