/*
 * Makes a button play the elder's idle voice when tapped, with no click sound. Taps are ignored
 * while a GUI is on top or the elder intro plays.
 */
using UnityEngine;

public class ElderTapTrigger : Gui2Button {

    // Use this for initialization
    protected override void Start () {
        base.Start();
        Sound = string.Empty;
        Click = () => {
            if (RunnerMenu.Instance.GuiOnTop || (ElderIntro.HasInstance() && ElderIntro.Instance.Playing)) {
                return;
            }
            MainAudio.PlaySound("Voices ELDER Idle");
        };
	}
}
