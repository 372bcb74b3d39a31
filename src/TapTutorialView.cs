using UnityEngine;
using I2.Loc;
using TMPro;
using Random = UnityEngine.Random;

public class TapTutorialView : Gui2View
{
	public Gui2Button TapButton;

	protected override void Start()
	{
		base.Start();

		Destroy(TapButton.GetComponentInChildren<Localize>());
		TapButton.GetComponentInChildren<TextMeshPro>().text = ScriptLocalization.CLICK;
	}
}
