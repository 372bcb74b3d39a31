/*
 * Builds a debug menu only when the static ShowDebugView flag is true; otherwise Start returns
 * with no buttons. Buttons are cloned from a template and stacked downward inside the template's
 * parent, which ToggleButton shows and hides. One button unlocks the next level, the other clears
 * the save and reloads the levels menu. While the flag is true, Hide does nothing, so the menu
 * stays.
 */
using UnityEngine;
using TMPro;
using System;

public class DebugView : Gui2View
{
    private static bool ShowDebugView = false;

    public GameObject ButtonTemplate;
    private GameObject Buttons;

    public Gui2Button ToggleButton;

    /// <summary>
    /// position is the y of the next button to create; delta moves each later button one unit down.
    /// </summary>
    private float position = 0;
    private float delta = -1;

    protected override void Start()
    {
        base.Start();

        if (!ShowDebugView)
        {
            return;
        }

        Buttons = ButtonTemplate.transform.parent.gameObject;
        Buttons.SetActive(false);

        ToggleButton.Click = () => { Toggle(); };

        position = ButtonTemplate.transform.position.y;

        // Declared before it is assigned so the label lambda can capture the button returned by
        // CreateButton.
        GameObject unlockLevelButton = null;

        Action updateUnlockLevelButton = () =>
        {
            // Example: a max playable LevelIndex of 3 gives the label "Unlock level 5".
            unlockLevelButton.GetComponent<TextMeshPro>().text = "Unlock level " + (RunnerSaveGame.MaxPlayableLevel.LevelIndex + 2);
        };
        unlockLevelButton = CreateButton(string.Empty, (GameObject button)=>
        {
            // The current max playable level is marked completed and checked, then the following
            // level is made playable; both are saved.
            RunnerLevelSave save = RunnerSaveGame.MaxPlayableLevel;
            save.Completed = save.CompletedChecked = true;
            RunnerSaveGame.SaveLevel(save);
            save = RunnerSaveGame.GetLevel(save.LevelIndex+1);
            save.Playable = true;
            RunnerSaveGame.SaveLevel(save);

            updateUnlockLevelButton();

            // An active runner menu is restarted to pick up the unlocked level.
            if (SingletonMonoBehaviour<RunnerMenu>.HasInstance() && SingletonMonoBehaviour<RunnerMenu>.Instance.gameObject.activeInHierarchy)
            {
                SingletonMonoBehaviour<RunnerMenu>.Instance.Restart();
            }
        }); 
        updateUnlockLevelButton();

        CreateButton("Reset savegame", (GameObject button) =>
        {
            RunnerSaveGame.Clear();
            Application.LoadLevel("RunnerLevelsMenu");
            updateUnlockLevelButton();
            Toggle();
        });

        Show();

        // The template is hidden only after cloning, because each clone is turned on by itself.
        ButtonTemplate.SetActive(false);
    }

    private void Toggle()
    {
        Buttons.SetActive(!Buttons.activeSelf);
    }

    private GameObject CreateButton(string title, Action<GameObject> click)
    {
        GameObject newButton = Instantiate(ButtonTemplate);
        newButton.transform.parent = ButtonTemplate.transform.parent;
        newButton.transform.position = new Vector3(ButtonTemplate.transform.position.x, position, ButtonTemplate.transform.position.z);
        position += delta;
        newButton.SetActive(true);
        // The click wrapper passes the clone itself to the callback.
        newButton.GetComponent<Gui2Button>().Click = () =>
        {
            click(newButton);
        };
        newButton.GetComponent<TextMeshPro>().text = title;
        return newButton;
    }

    public override void Hide()
    {
        if (ShowDebugView)
        {
            return;
        }

        base.Hide();
    }
}
