using I2.Loc;
using TMPro;
using UnityEngine;

public class TutorialTextView : Gui2View
{
    public TextMeshPro Text;
}
