/*
 * Wires one button so that a click opens the level list through the runner menu.
 */
using UnityEngine;

public class LevelsButtonView : Gui2View
{
    public Gui2Button Button;

    protected override void Start()
    {
        base.Start();
        Button.Click = () =>
        {
            RunnerMenu.Instance.ShowLevels();
        };
    }
}
