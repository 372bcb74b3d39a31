using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The run, through the host's run scene and level sections (each 20 wide, its cannon landing in the next; a bird
/// across the flight in "Bird"): cannons seating and firing the character, flights, landings and deaths.
/// </summary>
public class PlayTests {
	Runner runner;
	BulletBoy bb;
	Gui2 gui;

	/// <summary>
	/// The game booted on a new save (with what save adds), then Continue: the first level, its sections laid out by
	/// seed.
	/// </summary>
	void Run(int seed, Action save = null) {
		World.Boot(save);
		Runner.NextSeed = seed;
		Host.Player.Press("ContinueButton");
		Host.Player.Step(90);
		runner = Runner.Instance;
		bb = BulletBoy.Instance;
		gui = Gui2.Instance;
	}

	/// <summary>Levels first to last (numbered from 1) playable, so that what opens at last is open; none complete.</summary>
	static void Playable(int first, int last) {
		for (int i = first - 1; i < last; i++) {
			var save = RunnerSaveGame.GetLevel(i);
			save.Playable = true;
			RunnerSaveGame.SaveLevel(save);
		}
	}

	/// <summary>
	/// Taps once seated and steps until the character sits in another cannon (or the time runs out).
	/// </summary>
	void FireAndLand() {
		var from = bb.CurrentCannon;
		InputDevice.PressKey(KeyCode.Space);
		for (int i = 0; i < 200 && (bb.CurrentCannon == null || bb.CurrentCannon == from); i++) Host.Player.Step(1);
		Host.Player.Step(10);
	}

	/// <summary>
	/// The player's path through the host: a new save boots to the splash, Continue loads the first level.
	/// </summary>
	[Fact]
	public void ContinueOnANewSavePlaysTheFirstLevelFromItsDataAndSeed() {
		Run(5);
		Assert.Equal(5, runner.Seed);
		Assert.Equal(0, runner.LoadLevel);
		Assert.Equal("End", runner.CurrentScene.SectionSequence[runner.CurrentScene.SectionSequence.Count - 1].Section.name);
		Assert.Equal(runner.CurrentScene.StartCannon, bb.CurrentCannon);
		Assert.True(gui.CounterView.Visible);

		InputDevice.PressKey(KeyCode.Space);
		Host.Player.Step(5);
		Assert.Equal(CannoneerState.Flying, bb.State);
		for (int i = 0; i < 200 && bb.State == CannoneerState.Flying; i++) Host.Player.Step(1);
		Assert.NotNull(bb.CurrentCannon);
		Assert.NotEqual(runner.CurrentScene.StartCannon, bb.CurrentCannon);
	}

	[Fact]
	public void ReachingTheEndCannonSavesTheLevelCompleteTheNextPlayableAndTheCoinsThenNextGoesToTheMap() {
		Run(0, () => { Playable(GameVars.EnableCoinsLevel, GameVars.EnableCoinsLevel); RunnerSaveGame.FirstPowerupTutorialComplete = true; });
		var ingame = GameObject.Find("Ingame");
		World.Play(() => gui.WinView.Visible);
		Host.Player.Step(60);
		Assert.True(runner.LevelEnded);
		Assert.True(RunnerSaveGame.GetLevel(0).Completed);
		Assert.True(RunnerSaveGame.GetLevel(1).Playable);
		int coins = (int)(runner.RoundDistance * GameVars.CoinsPerMeterOnWin);
		Assert.Equal(coins, RunnerSaveGame.TotalCoins);
		// The win view counts the run's score (its metres' coins), then waits.
		Assert.Equal("+" + coins, gui.WinView.ScoreCountTotal.text);
		Assert.True(gui.WinView.Visible);

		// Next: back to the level map, the level kept in memory but hidden.
		Host.Player.Press("NextLevelButton");
		Host.Player.Step(60);
		Assert.False(ingame.activeSelf);
		Assert.True(RunnerMenu.HasInstance());
		Assert.Equal(2, RunnerSaveGame.SelectedLevelNumber);
	}

	/// <summary>Seed 7 lays the bird's section third; the beat's third shot flies into the bird.</summary>
	[Fact]
	public void DeathWithoutRevivesShowsTheLoseView() {
		Run(7);
		World.Play(() => gui.LoseView.Visible);
		Assert.Equal(CannoneerState.Dying, bb.State);
		Assert.True(gui.LoseView.Visible);
		Assert.False(BBInput.Instance.enabled);
		Assert.False(RunnerSaveGame.GetLevel(0).Completed);
	}

	[Fact]
	public void ARevivePaysRevivesAndSeatsTheCharacterInTheLastSafeCannon() {
		Run(7, () => { Playable(GameVars.EnableRevivesLevel, GameVars.EnableRevivesLevel); RunnerSaveGame.AddRevives(5 - RunnerSaveGame.Revives); });
		World.Play(() => gui.ReviveView.Visible);
		Assert.Equal(CannoneerState.Dying, bb.State);

		Host.Player.Press("ReviveButton");
		Host.Player.Step(60);
		Assert.Equal(4, RunnerSaveGame.Revives);
		Assert.Equal(1, runner.ReviveCount);
		Assert.Equal("Bird", bb.CurrentCannon.transform.parent.name);
		Assert.False(gui.LoseView.Visible);
	}

	[Fact]
	public void PauseStopsGameTimeAndTheFlightAndRetryStartsANewLayout() {
		World.ToMenu();
		Runner.NextSeed = 3;
		Host.Player.Press("Level1");
		Host.Player.Press("PlayButton");
		Host.Player.Step(150);
		bb = BulletBoy.Instance;
		InputDevice.PressKey(KeyCode.Space);
		Host.Player.Step(20);
		Host.Player.Press("PauseButton");
		float time = GameTime.FixedTime;
		var position = bb.transform.position;
		Host.Player.Step(30);
		Assert.True(GameTime.Paused);
		Assert.Equal(time, GameTime.FixedTime);
		Assert.Equal(position, bb.transform.position);

		Host.Player.Press("ContinueButton");
		Host.Player.Step(5);
		Assert.True(GameTime.FixedTime > time);
		Assert.NotEqual(position, bb.transform.position);

		Host.Player.Press("PauseButton");
		Host.Player.Press("RetryButton");
		Host.Player.Step(30);
		Assert.False(GameTime.Paused);
		Assert.NotEqual(3, Runner.Instance.Seed);
		Assert.Equal(Runner.Instance.CurrentScene.StartCannon, bb.CurrentCannon);
		Assert.Equal(CannoneerState.Controlled, bb.State);
		Assert.Equal(bb.CurrentCannon.ActualTransform.position, bb.transform.position);
	}

	/// <summary>Seed 2 lays a hold cannon before a moving one: the beat's tap there misses it and the character falls.</summary>
	[Fact]
	public void RetryAfterAFallSeatsTheCharacterInTheStartCannonAndItFiresAgain() {
		Run(2);
		World.Play(() => gui.LoseView.Visible);
		Assert.Equal(CannoneerState.Falling, bb.State);

		// The retry lays the sections anew: seed 0's first shot lands.
		Runner.NextSeed = 0;
		Host.Player.Press("RetryButton");
		Host.Player.Step(60);
		Assert.Equal(runner.CurrentScene.StartCannon.ActualTransform.position, bb.transform.position);
		FireAndLand();
		Assert.Equal(runner.CurrentScene.SectionSequence[1].Section.Start, bb.CurrentCannon.transform);
	}

	/// <summary>
	/// Seed 1311086157 lays level 2 without a hold section; the retry's seed 605131570 lays three, which the loaded level's
	/// first run never took. Each fires, and the level is won.
	/// </summary>
	[Fact]
	public void ARetryOfTheLoadedLevelFiresTheHoldCannonsItsFirstRunDidNotTake() {
		World.ToMenu(() => World.Complete(1));
		Runner.NextSeed = 1311086157;
		Host.Player.Press("Level1");
		Host.Player.Press("PlayButton");
		Host.Player.Step(150);
		// The wall sets off with the first shot: waiting in the next cannon, it kills; the revive is declined.
		InputDevice.PressKey(KeyCode.Space);
		for (int i = 0; i < 1200 && !Gui2.Instance.ReviveView.Visible; i++) Host.Player.Step(1);
		Host.Player.Press("ReviveView/BackButton");
		Host.Player.Step(60);
		Runner.NextSeed = 605131570;
		Host.Player.Press("RetryButton");
		Host.Player.Step(60);
		bb = BulletBoy.Instance;
		var sections = Runner.Instance.CurrentScene.SectionSequence;
		Assert.Equal(3, sections.FindAll(s => s.Section.name == "Hold").Count);
		// Tapped on the beat, revived after a death; a hold cannon before a moving one held a quarter of a second, to aim
		// over it.
		for (int shot = 0; shot < 20 && !Runner.Instance.LevelEnded; shot++) {
			if (Gui2.Instance.ReviveView.Visible) {
				Host.Player.Press("ReviveButton");
				Host.Player.Step(60);
			}
			var from = bb.CurrentCannon;
			int at = Runner.Instance.CurrentScene.CurrentSectionInstanceFor(from.transform).Index;
			bool over = from.GetComponent<CannonControl>() != null && sections[at + 1].Section.name == "Moving";
			Host.Player.Step(8);
			InputDevice.SetKey(KeyCode.Space, true);
			Host.Player.Step(over ? 15 : 3);
			InputDevice.SetKey(KeyCode.Space, false);
			for (int i = 0; i < 300 && (bb.State != CannoneerState.Controlled || bb.CurrentCannon == from) && !Gui2.Instance.ReviveView.Visible; i++) Host.Player.Step(1);
		}
		for (int i = 0; i < 300 && !Gui2.Instance.WinView.Visible; i++) Host.Player.Step(1);
		Assert.True(Gui2.Instance.WinView.Visible);
	}

	/// <summary>Seed 1 lays the bird's section second: the second shot flies into the bird, 30 metres on.</summary>
	[Fact]
	public void AnEndlessLossKeepsTheDistanceAsTheRecordPaysItsCoinsAndListsItsScoreOnLogin() {
		World.Boot();
		Runner.NextSeed = 1;
		Runner.NextLoadResource = "endlessCity.yaml";
		LoadingScreen.Instance.LoadLevel("RunnerLevel");
		Host.Player.Step(60);
		World.Play(() => Gui2.Instance.EndlessLoseView.Visible);
		// Each shot keeps at least 70 units of sections ahead of the cannon fired from.
		var sequence = Runner.Instance.CurrentScene.SectionSequence;
		Assert.True(sequence[sequence.Count - 1].Position.x + Host.Scenes.SectionWidth >= BulletBoy.Instance.LastCannon.transform.position.x + 70);
		Assert.Equal(30, RunnerSaveGame.GetLevelRecord("endlessCity.yaml"));
		Assert.Equal((int)(30 * GameVars.CoinsPerMeterOnWin), RunnerSaveGame.TotalCoins);

		// The leaderboard's login, once the score is counted, signs in and lists the run's score with the player's picture.
		string pictures = System.IO.Directory.CreateTempSubdirectory().FullName;
		System.IO.File.WriteAllBytes(System.IO.Path.Combine(pictures, "picture"), new byte[] { 1 });
		Environment.SetEnvironmentVariable("GAME_URL_MAP", "https://graph.facebook.com/=" + pictures);
		Host.Player.Step(240);
		Host.Player.Press("FacebookLoginButton");
		Host.Player.Step(60);
		Environment.SetEnvironmentVariable("GAME_URL_MAP", null);
		var global = Gui2.Instance.EndlessLoseView.LeaderboardView.GlobalList.ItemTemplate;
		Assert.Equal("You", global.Name.text);
		Assert.Equal(Runner.Instance.ScoreCount.GetTotalScore().ToString(), global.Score.text);
		Assert.NotNull(global.transform.Find("AvatarPlane").GetComponent<Renderer>().material.mainTexture);
	}

	/// <summary>
	/// The run's power-up offer as the drill head level shows it, with the given coins: the drill head pressed.
	/// </summary>
	void BuyDrillHead(int coins) {
		Run(0, () => { Playable(1, GameVars.EnableDrillHeadLevel); RunnerSaveGame.FirstPowerupTutorialComplete = true; RunnerSaveGame.AddCoinsGame(coins); });
		Host.Player.Press("DrillHeadButton");
		Host.Player.Step(3);
	}

	[Fact]
	public void BuyingTheDrillHeadWithEnoughCoinsStartsIt() {
		BuyDrillHead(GameVars.DrillHeadPrice + 50);
		Assert.Equal(50, RunnerSaveGame.TotalCoins);
		Assert.True(PowerUpManager.Instance.DrillHead.Enabled);
		Assert.True(bb.PowerupInvincible);
		Assert.False(gui.CoinStoreView.Visible);
	}

	[Fact]
	public void BuyingTheDrillHeadWithTooFewCoinsOpensTheCoinStoreInstead() {
		BuyDrillHead(GameVars.DrillHeadPrice - 1);
		Assert.Equal(GameVars.DrillHeadPrice - 1, RunnerSaveGame.TotalCoins);
		Assert.False(PowerUpManager.Instance.DrillHead.Enabled);
		Assert.True(gui.CoinStoreView.Visible);
	}

	[Fact]
	public void AComboOfLandingsPaysTheComboCoins() {
		Run(0, () => { Playable(1, GameVars.EnableCoinsLevel); RunnerSaveGame.FirstPowerupTutorialComplete = true; });
		for (int i = 0; i < 3; i++) FireAndLand();
		Assert.Equal(0, RunnerSaveGame.TotalCoins);
		Host.Player.Step(100);
		Assert.Equal(Mathf.RoundToInt(Mathf.Pow(3, GameVars.ComboCoinsExponent) * GameVars.ComboCoinsFactor), RunnerSaveGame.TotalCoins);
	}

	[Fact]
	public void TheWallStartsWithTheFirstShotAndKillsWhoWaits() {
		Run(0);
		Host.Player.Step(120);
		Assert.Equal(CannoneerState.Controlled, bb.State);
		FireAndLand();
		for (int i = 0; i < 1200 && bb.State == CannoneerState.Controlled; i++) Host.Player.Step(1);
		Assert.Equal(CannoneerState.Dying, bb.State);
		Assert.True(runner.Wall.transform.position.x > 10);
	}

	/// <summary>
	/// A replay handed to the host's game: its level and seed load and its recorded press fires the character at its time.
	/// </summary>
	[Fact]
	public void ARecordingReplaysItsLevelSeedAndPresses() {
		World.Boot();
		Recorder.PlayRecording("{\"level\":1,\"levelSeed\":9,\"startGameTime\":0.5,\"inputs\":[[2.0,0,0,0,0],[2.02,2,0,0,0]]}");
		Host.Player.Step(60);
		Assert.Equal(9, Runner.Instance.Seed);
		Assert.Equal(0, Runner.Instance.LoadLevel);
		var bulletBoy = BulletBoy.Instance;
		for (int i = 0; i < 300 && GameTime.FixedTime < 1.9f; i++) Host.Player.Step(1);
		Assert.Equal(CannoneerState.Controlled, bulletBoy.State);
		for (int i = 0; i < 30 && GameTime.FixedTime < 2.1f; i++) Host.Player.Step(1);
		Assert.Equal(CannoneerState.Flying, bulletBoy.State);
	}

	/// <summary>Seed 2 lays the hold cannon first: it stays still until held, turns while held and fires on release.</summary>
	[Fact]
	public void AHoldCannonTurnsWhileHeldAndFiresOnRelease() {
		Run(2);
		var cannon = bb.CurrentCannon;
		Assert.NotNull(cannon.GetComponent<CannonControl>());
		var still = cannon.LogicRotation;
		Host.Player.Step(60);
		Assert.Equal(still, cannon.LogicRotation);

		InputDevice.SetKey(KeyCode.Space, true);
		Host.Player.Step(20);
		Assert.Equal(cannon, bb.CurrentCannon);
		Assert.NotEqual(still, cannon.LogicRotation);
		InputDevice.SetKey(KeyCode.Space, false);
		Host.Player.Step(2);
		Assert.Equal(CannoneerState.Flying, bb.State);
		Assert.Equal(cannon, bb.LastCannon);
	}

	/// <summary>A key press on the hold cannon fires it whichever of the six frames of a fixed steps' cycle it falls on.</summary>
	[Fact]
	public void AKeyPressOnTheHoldCannonFiresItOnEveryFrame() {
		for (int frame = 0; frame < 6; frame++) {
			Run(2);
			Host.Player.Step(frame);
			Host.Player.Do("key Space");
			Host.Player.Step(10);
			Assert.Equal(CannoneerState.Flying, bb.State);
		}
	}

	/// <summary>Seed 0 reaches the end: a section ticks while the character is near it, and stops once it is left behind.</summary>
	[Fact]
	public void OnlyTheSectionsNearTheCharacterTick() {
		Run(0);
		var sections = runner.CurrentScene.SectionSequence;
		Zone first = sections[0].Section.GetComponent<Zone>(), fourth = sections[3].Section.GetComponent<Zone>();
		Assert.True(first.ZoneEnabled);
		Assert.False(fourth.ZoneEnabled);
		for (int i = 0; i < 3; i++) FireAndLand();
		Assert.Equal(sections[3].Section.Start, bb.CurrentCannon.transform);
		Assert.False(first.ZoneEnabled);
		Assert.True(fourth.ZoneEnabled);
	}

	/// <summary>Of two slow motions the higher priority's speed wins; its end gives back the other's, in the run's time.</summary>
	[Fact]
	public void TheHigherSlowMotionWinsAndItsEndGivesBackTheOther() {
		Run(5);
		GameTime.Slow(0.5f, SlowMoPriority.Trigger);
		GameTime.Slow(2, SlowMoPriority.Highest);
		Assert.Equal(2, Time.timeScale);

		GameTime.NormalSpeed(SlowMoPriority.Highest);
		Assert.Equal(0.5f, Time.timeScale);
		float start = GameTime.FixedTime;
		Host.Player.Step(60);
		Assert.InRange(GameTime.FixedTime - start, 0.48f, 0.52f);
	}
}
