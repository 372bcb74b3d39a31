using I2.Loc;
using UnityEngine;
using Xunit;

/// <summary>The GUI as the host's GuiScene holds it: the back button's stack of views, the language of the texts.</summary>
public class GuiTests
{
	[Fact]
	public void BackButtonPopsPushedViewsInOrder()
	{
		World.ToStore(0);
		Gui2 gui = Gui2.Instance;
		Assert.True(gui.PowerUpStoreView.Visible);

		Host.Player.Press("BackButton");
		Host.Player.Step(30);
		Assert.False(gui.PowerUpStoreView.Visible);
		Assert.True(gui.CharacterSelectView.Visible);
		Host.Player.Press("BackButton");
		Host.Player.Step(30);
		Assert.False(gui.CharacterSelectView.Visible);
		Assert.True(gui.SettingsView.Visible);

		// A hidden view's button takes no tap.
		Host.Player.Press("PowerUpsButton");
		Host.Player.Step(30);
		Assert.False(gui.PowerUpStoreView.Visible);
	}

	/// <summary>The game's SetLanguage, clicked as the host's --language clicks it, changes the texts a view then shows.</summary>
	[Fact]
	public void SetLanguageChangesTheTextsViewsShow()
	{
		World.ToMenu();
		Assert.Equal("en", LocalizationManager.CurrentLanguageCode);
		var spanish = new GameObject("Language").AddComponent<SetLanguage>();
		spanish._Language = "Spanish";
		spanish.SendMessage("OnClick");
		Assert.Equal("es", LocalizationManager.CurrentLanguageCode);

		Host.Player.Press("Level1");
		Host.Player.Step(10);
		Assert.Equal("Ciudad Cañón", Gui2.Instance.LevelView.Location.text);
	}
}
