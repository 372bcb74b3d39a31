using Flux;
using I2.Loc;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>The GUI as the game joins it: Gui2 routing touches to views, views playing their Flux sequences.</summary>
public class GuiTests
{
	static T View<T>(Transform parent, string name) where T : Gui2View
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		return go.AddComponent<T>();
	}

	static FSequence Sequence(Gui2View view, string name, int length)
	{
		var go = new GameObject(name);
		go.transform.parent = view.transform;
		var sequence = go.AddComponent<FSequence>();
		sequence.Length = length;
		return sequence;
	}

	static T Event<T>(FSequence sequence, Gui2View owner, int frame) where T : FEvent
	{
		var go = new GameObject("Track");
		go.transform.parent = sequence.transform;
		go.AddComponent<FTrack>().Owner = owner.transform;
		var e = go.AddComponent<T>();
		e.StartFrame = frame;
		return e;
	}

	static TextMeshPro Text(Component parent)
	{
		var go = new GameObject("Text");
		go.transform.parent = parent.transform;
		return go.AddComponent<TextMeshPro>();
	}

	/// <summary>The global ticker that runs the views' coroutines.</summary>
	static void GlobalTicker()
	{
		var ticker = new GameObject("GlobalTicker");
		ticker.AddComponent<TickerBase>();
		ticker.AddComponent<Ticker>();
		ticker.AddComponent<global::GlobalTicker>();
	}

	/// <summary>A Gui2 root with its GUI camera (orthographic, looking at the root), a loading view and the input singleton.</summary>
	static Gui2 GuiRoot()
	{
		var gui = new GameObject("Gui2").AddComponent<Gui2>();
		var camera = new GameObject("GuiCamera").AddComponent<Camera>();
		camera.orthographic = true;
		camera.transform.parent = gui.transform;
		camera.transform.localPosition = new Vector3(0, 0, -10);
		gui.GuiCamera = camera;
		gui.LoadingView = View<Gui2View>(gui.transform, "LoadingView");
		GlobalTicker();
		// No gameplay here: presses that no view takes do not fire.
		new GameObject("BBInput").AddComponent<BBInput>().CanFire = false;
		return gui;
	}

	static Gui2Button Button(Gui2View parent, string name, float x)
	{
		var button = View<Gui2Button>(parent.transform, name);
		button.transform.localPosition = new Vector3(x, 0, 0);
		button.gameObject.layer = LayerMask.NameToLayer("Gui");
		button.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
		return button;
	}

	static void Click(Gui2 gui, Gui2Button button)
	{
		Vector3 p = gui.GuiCamera.WorldToScreenPoint(button.transform.position);
		InputDevice.SetMouse(p, true);
		Engine.Step();
		InputDevice.SetMouse(p, false);
		Engine.Step();
	}

	[Fact]
	public void ViewSequencesPlayToTheirEndAndCallBackWhileGameTimeIsPaused()
	{
		Engine.Reset();
		var view = View<Gui2View>(null, "View");
		Sequence(view, "Intro", 30);
		Sequence(view, "Outro", 30);
		Sequence(view, "Blank", 0);
		Engine.Step();
		view.Hide();
		GameTime.Pause();

		view.ShowAnimated();
		Assert.True(view.Visible && view.IsPlaying);
		Engine.Step(35);
		Assert.False(view.IsPlaying);

		view.HideAnimated();
		Engine.Step(20);
		Assert.True(view.Visible && view.Hiding);
		Engine.Step(15);
		Assert.False(view.Visible);

		bool finished = false;
		view.Play("Blank", () => finished = true);
		Engine.Step();
		Assert.True(finished);
		GameTime.Resume();
	}

	static FGuiMessageEvent Message(FSequence sequence, Gui2View owner, int frame, string message)
	{
		var e = Event<FGuiMessageEvent>(sequence, owner, frame);
		e.Message = message;
		return e;
	}

	/// <summary>MainAudio with the score count's sound.</summary>
	static void Audio()
	{
		var audio = new GameObject("MainAudio").AddComponent<MainAudio>();
		audio.Mixer = new UnityEngine.Audio.AudioMixer();
		var combo = new GameObject("SFX Combo");
		combo.transform.parent = audio.transform;
		combo.AddComponent<MainAudioClips>().Clips = new[] { new MainAudioClips.ClipVariation { Clip = new AudioClip() } };
	}

	[Fact]
	public void WinViewCountsTheScoreAtItsMessagesThenWaitsUntilHidden()
	{
		Engine.Reset();
		GlobalTicker();
		Audio();
		var runner = new GameObject("Runner").AddComponent<Runner>();
		var win = View<WinView>(null, "WinView");
		win.NextLevelButton = View<Gui2Button>(win.transform, "Next");
		win.ReplayButton = View<Gui2Button>(win.transform, "Replay");
		win.SkipButton = View<Gui2Button>(win.transform, "Skip");
		win.FacebookLoginButton = View<Gui2Button>(win.transform, "Facebook");
		win.ScoreCount = new GameObject("ScoreCount");
		win.ScoreCount.AddComponent<Animation>();
		win.ScoreCountTitle = new[] { Text(win), Text(win) };
		win.ScoreCountValue = new[] { Text(win), Text(win) };
		win.ScoreCountTotal = Text(win);
		win.ScoreCountTotalAnimation = win.ScoreCount.GetComponent<Animation>();
		win.CoinsText = Text(win);
		win.LevelCompleteText = Text(win);
		win.Leaderboard = Text(win);
		var intro = Sequence(win, GameVars.CoinsEnabled ? "Intro" : "IntroNoCoins", 45);
		Message(intro, win, 10, "ScoreCount");
		Message(intro, win, 30, "Wait");
		Event<FGuiHideEvent>(intro, win, 40);
		Engine.Step();
		runner.ScoreCount.AddScoreCount(ScriptLocalization.HighStakes, 50);

		win.ShowAnimated();
		Engine.Step(5);
		Assert.Equal("", win.ScoreCountTotal.text);
		Engine.Step(10);
		Assert.Equal(ScriptLocalization.HighStakes, win.ScoreCountTitle[0].text);
		Assert.Equal("+50", win.ScoreCountTotal.text);

		Engine.Step(100);
		Assert.True(win.Visible && win.IsPlaying);
		win.HideAnimated();
		Engine.Step(15);
		Assert.False(win.Visible);
	}

	[Fact]
	public void BackButtonPopsPushedViewsInOrder()
	{
		Engine.Reset();
		var gui = GuiRoot();
		var back = gui.BackButtonView = View<BackButtonView>(gui.transform, "BackButtonView");
		back.BackButton = Button(back, "Back", 0);
		var menu = View<Gui2View>(gui.transform, "Menu");
		var store = View<Gui2View>(gui.transform, "Store");
		var confirm = View<Gui2View>(gui.transform, "Confirm");
		Engine.Step();
		menu.Show();

		back.PushView(store, menu);
		store.Show();
		back.PushView(confirm);
		confirm.Show();
		Assert.False(menu.Visible);
		Assert.Same(confirm, back.TopView);

		Click(gui, back.BackButton);
		Assert.False(confirm.Visible);
		Assert.True(store.Visible);
		Click(gui, back.BackButton);
		Assert.False(store.Visible);
		Assert.True(menu.Visible);
		Assert.Null(back.TopView);
	}

	[Fact]
	public void ClickOnAButtonRunsItsHandlerOnlyWhenItsViewTakesTouches()
	{
		Engine.Reset();
		var gui = GuiRoot();
		var panel = View<Gui2View>(gui.transform, "Panel");
		var play = Button(panel, "Play", -2);
		var quit = Button(panel, "Quit", 2);
		int plays = 0, quits = 0;
		play.Click = () => plays++;
		quit.Click = () => quits++;
		Engine.Step();

		Click(gui, play);
		Assert.Equal(0, plays);

		panel.Show();
		Click(gui, play);
		Click(gui, play);
		Assert.Equal(2, plays);
		Assert.Equal(0, quits);

		panel.TouchEnabled = false;
		Click(gui, quit);
		Assert.Equal(0, quits);
	}

	[Fact]
	public void DraggingAListScrollsItsContentWithinTheWindow()
	{
		Engine.Reset();
		var gui = GuiRoot();
		var list = View<ScrollView>(gui.transform, "List");
		list.gameObject.layer = LayerMask.NameToLayer("Gui");
		list.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(4, 4);
		list.Content = new GameObject("Content").transform;
		list.Content.parent = list.transform;
		list.Content.localPosition = Vector3.zero;
		list.ContentSize = new Vector3(0, 10, 0);
		list.Window = new Bounds(Vector3.zero, new Vector3(4, 4, 0));
		Engine.Step();
		list.Show();

		foreach (var (y, phase) in new[] { (0f, TouchPhase.Began), (3f, TouchPhase.Moved), (3f, TouchPhase.Moved) })
		{
			Vector3 p = gui.GuiCamera.WorldToScreenPoint(list.transform.position + new Vector3(0, y, 0));
			InputDevice.SetTouches(new Touch { fingerId = 0, position = p, phase = phase });
			Engine.Step();
		}
		Assert.Equal(3f, list.Content.localPosition.y, 3);

		Vector3 far = gui.GuiCamera.WorldToScreenPoint(list.transform.position + new Vector3(0, 9, 0));
		InputDevice.SetTouches(new Touch { fingerId = 0, position = far, phase = TouchPhase.Moved });
		Engine.Step(2);
		InputDevice.SetTouches(new Touch { fingerId = 0, position = far, phase = TouchPhase.Ended });
		Engine.Step();
		Assert.Equal(6f, list.Content.localPosition.y, 3);
		Assert.False(gui.IsGrabbingAny);
	}

	[Fact]
	public void SetLanguageChangesTheTextsViewsShow()
	{
		Engine.Reset();
		var view = View<TutorialTextView>(null, "DiveTutorialView");
		view.Text = Text(view);
		view.Text.gameObject.AddComponent<Localize>().Term = "DiveTutorial";
		var spanish = new GameObject("Spanish").AddComponent<SetLanguage>();
		spanish._Language = "Spanish";
		Engine.Step();
		string english = view.Text.text;
		Assert.Equal("en", LocalizationManager.CurrentLanguageCode);

		spanish.SendMessage("OnClick");
		Assert.Equal("es", LocalizationManager.CurrentLanguageCode);
		Assert.NotEqual(english, view.Text.text);
		Assert.Equal(ScriptLocalization.Get("DiveTutorial"), view.Text.text);
	}
}
