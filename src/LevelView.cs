/*
 * Fills a level-details panel from a RunnerLevel and plays its intro; hiding it plays the back
 * sound and returns to the tree menu. The location label is chosen by the name of the level's
 * first scene.
 */
using UnityEngine;

public class LevelView : Gui2View
{
    public Gui2Button PlayButton;
    public TMPro.TextMeshPro Title;
    public TMPro.TextMeshPro Number;
    public TMPro.TextMeshPro Location;
    public TMPro.TextMeshPro Distance;

    public void ShowWithLevel(RunnerLevel level)
    {
        Show();
        Title.text = level.Title;
        Number.text = level.Number.ToString();
        // Only the first scene's name picks the location; a name not listed here leaves Location
        // showing whatever text it held before.
        switch (level.Scenes[0].Name)
        {
            case "RunnerCity":
                Location.text = I2.Loc.ScriptLocalization.Cannoncity;
                break;
            case "RunnerIndustrial":
                Location.text = I2.Loc.ScriptLocalization.WreckersYard;
                break;
            case "RunnerRuins":
                Location.text = I2.Loc.ScriptLocalization.Ruins;
                break;
            case "RunnerCityChristmas":
                Location.text = I2.Loc.ScriptLocalization.ChristmasWorldTitle;
                break;
            case "RunnerMines":
                Location.text = I2.Loc.ScriptLocalization.Mines;
                break;
        }
        Distance.text = level.Distance + "m";
        Play("Intro");
        MainAudio.PlaySound("GUI Lvl Forw");
		// The back-button view gets this panel only after its intro has started.
		Gui2.Instance.BackButtonView.PushView (this);
    }

    public override void HideAnimated()
    {
        base.HideAnimated();
        MainAudio.PlaySound("GUI Lvl Back");
        RunnerMenu.Instance.ShowTreeGui();
    }
}
