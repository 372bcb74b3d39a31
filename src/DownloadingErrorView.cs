/*
 * Error dialog placed on the back stack. Its button calls Back, which hides it, and hiding then
 * brings back the runner menu's tree GUI.
 */
using I2.Loc;
using TMPro;

public class DownloadingErrorView : Gui2View
{
    public Gui2Button Button;

    protected override void Start()
    {
        base.Start();

        Button.Click = () =>
        {
            Gui2.Instance.BackButtonView.Back();
        };
    }

    public override void ShowAnimated()
    {
        Gui2.Instance.BackButtonView.PushView(this);

        Show();
        Play("Intro");
    }

    public override void HideAnimated()
    {
        base.HideAnimated();

        SingletonMonoBehaviour<RunnerMenu>.Instance.ShowTreeGui();
    }
}
