/*
 * Coin reward popup: showing fills the localized text with the culture-formatted coin count, and
 * hiding disables touch and hides when the Outro clip ends.
 */
using TMPro;

public class KongregateTutorialView : Gui2View {
	public TextMeshPro CoinsText;
		
	public override void ShowAnimated () {
		CoinsText.text = I2.Loc.ScriptLocalization.CoinsQuantityExclamation.Replace("{Coins}", GameVars.KongregateIncentiveCoins.ToString("N0", I2.Loc.LocalizationManager.CurrentCulture));
		Show();
		Play("Intro");
	}
	
	public override void HideAnimated () {
		Hiding = true;
		TouchEnabled = false;
		Play("Outro", Hide);
	}
}
