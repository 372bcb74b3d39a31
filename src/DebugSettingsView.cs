/*
 * Holds a combo button and label; Start only runs base startup.
 */
using I2.Loc;
using TMPro;

public class DebugSettingsView : Gui2View
{
    public Gui2Button ComboButton;
    public TextMeshPro ComboText;

    protected override void Start()
    {
        base.Start();

    }
}
