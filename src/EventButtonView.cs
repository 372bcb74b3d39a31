/*
 * Moves the menu camera between the levels and the event scene and swaps the visible buttons to
 * match. ShowEvents stores the camera pose before an animated move that starts outside a close-up,
 * so Back can return to it. Without a stored pose, Back moves the camera to the current levels.
 */
using UnityEngine;

public class EventButtonView : Gui2View {
    public Gui2Button Button;

    /// <summary>
    /// Vector3.zero means no pose is stored, and Back uses it as the sign to fall back; a pose
    /// exactly at the origin would count the same way.
    /// </summary>
    Vector3 backPosition;
    Quaternion backRotation;

    protected override void Start() {
        base.Start();
        Button.Click = () => ShowEvents(true);
    }

    public void ShowEvents(bool animated) {
        if (!RunnerMenuCamera.Instance.CloseUp && animated) {
            backPosition = RunnerMenuCamera.Instance.transform.position;
            backRotation = RunnerMenuCamera.Instance.transform.rotation;
        }

        RunnerMenu.Instance.CurrentScreen = RunnerMenu.Screen.Events;

        Camera eventCamera = RunnerMenu.Instance.EventCamera;
        // The second event camera is used when it exists and level 5 of the current event is
        // completed.
        if (RunnerMenu.Instance.EventCamera2 != null) {
            if (RunnerSaveGame.GetLevel(GameVars.CurrentEvent, 5).Completed) {
                eventCamera = RunnerMenu.Instance.EventCamera2;
            }
        }
        RunnerMenuCamera.Instance.MoveBackTo(eventCamera, animated);

        // The non-animated path hides and shows the views at once, matching the instant camera
        // move.
        if (animated) {
            HideAnimated();
            Gui2.Instance.EndlessButtonView.HideAnimated();
            Gui2.Instance.LevelsButtonView.ShowAnimated();
        } else {
            Hide();
            Gui2.Instance.EndlessButtonView.Hide();
            Gui2.Instance.LevelsButtonView.Show();
        }
    }

    public void Back() {
        RunnerMenu.Instance.CurrentScreen = RunnerMenu.Screen.Levels;

        // backPosition is not reset here, so a later Back reuses the last stored pose.
        if (backPosition != Vector3.zero)
            RunnerMenuCamera.Instance.MoveBackTo(backPosition, backRotation);
        else
            RunnerMenu.Instance.MoveCameraToCurrentLevels(true);

        ShowAnimated();
        Gui2.Instance.EndlessButtonView.ShowAnimated();
        Gui2.Instance.LevelsButtonView.HideAnimated();
    }

}
