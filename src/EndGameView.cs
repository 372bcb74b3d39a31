/*
 * Shows the end-of-game screen with a Facebook like button and a menu button, and plays the menu's
 * end-game particles while it is shown. Menu hides the screen, stops those particles, moves the
 * camera back to the current levels and shows the tree GUI. ShowWithDelay waits one second before
 * animating the screen in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EndGameView : Gui2View {
    public Gui2Button FacebookButton;
    public Gui2Button MenuButton;

    protected override void Start() {
        base.Start();
        FacebookButton.Click = Facebook;
        MenuButton.Click = Menu;
    }

    void Facebook() {
        SocialStuff.FacebookLike();
    }

    void Menu() {
        HideAnimated();
        RunnerMenu.Instance.EndGameParticles.Stop();
        RunnerMenu.Instance.MoveCameraToCurrentLevels(true);
        RunnerMenu.Instance.ShowTreeGui();
    }

    public override void Show() {
        base.Show();
        RunnerMenu.Instance.EndGameParticles.Play();
    }

    public void ShowWithDelay() {
        RunCoroutine(ShowWithDelayCoroutine());
    }

    IEnumerator ShowWithDelayCoroutine() {
        yield return TickerWait.ForSeconds(1);
        ShowAnimated();
    }
}
