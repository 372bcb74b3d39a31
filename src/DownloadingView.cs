/*
 * Progress dialog that polls a bundle download each frame. Showing resets the progress and pushes
 * the view onto the back stack. While a download exists, progress is drawn; when the asset bundle
 * arrives, the view pops itself and calls DownloadSuccess. With no download it pops itself and
 * opens the error view instead. Any hide clears the status, which stops polling.
 */
using TMPro;
using UnityEngine;

public class DownloadingView : Gui2View
{
    public TextMeshPro ProgressText;
    public Animation ProgressAnimation;

    public System.Action DownloadSuccess;

    private DownloadBundleStatus status;

    public void ShowAnimated(DownloadBundleStatus status)
    {
        this.status = status;
        SetProgress(0);
        Gui2.Instance.BackButtonView.PushView(this);
        Show();
        Play("Intro");
    }

    void Update()
    {
        // A null status means the download is over or the view was closed, so Update does nothing.
        if (status == null || !Visible) return;

        if (status.Download != null)
        {
            SetProgress(status.Download.progress);

            if (status.AssetBundle != null)
            {
                // Back pops the newest back-stack entry, which hides this view when it is on top.
                Gui2.Instance.BackButtonView.Back();

                if (DownloadSuccess != null)
                {
                    DownloadSuccess();
                }

                // Cleared so the success callback runs a single time.
                status = null;
            }
        }
        else
        {
            // Cleared first so later frames don't act on the failed status again.
            status = null;
            Gui2.Instance.BackButtonView.Back();
            Gui2.Instance.DownloadingErrorView.ShowAnimated();
        }
    }

    private void SetProgress(float progress)
    {
        ProgressAnimation.clip.SampleAnimation(ProgressAnimation.gameObject, progress * ProgressAnimation.clip.length);
        // Example: progress 0.456 shows "46%".
        ProgressText.text = Mathf.RoundToInt(progress * 100) + "%";
    }

    public override void Hide()
    {
        status = null;
        base.Hide();
    }

    public override void HideAnimated()
    {
        status = null;
        base.HideAnimated();
    }
}
