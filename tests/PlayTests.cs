using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The run: cannons seating and firing the character, flights, landings and deaths.
/// </summary>
public class PlayTests : IDisposable {
	GameObject ingame;
	BulletBoy bb;

	/// <summary>
	/// Gives back the static state a run changes (saving off, time scale, queued level and seed).
	/// </summary>
	public void Dispose() {
		Host.Scenes.RegisterAll();
		RunnerSaveGame.EnableSave = true;
		GameTime.Resume();
		GameTime.NormalSpeedAll();
		Runner.NextLoadLevel = Runner.NextSeed = -1;
		Runner.NextLoadResource = null;
		Cannon.SaveCheckpoint = true;
	}

	static GameObject Make(string name, Transform parent) {
		var g = new GameObject(name);
		if (parent != null) g.transform.parent = parent;
		return g;
	}

	/// <summary>
	/// The objects a run needs around the character, built as the level's prefabs would be.
	/// </summary>
	void World() {
		global::World.Reset();
		GameTime.Resume();
		GameTime.NormalSpeedAll();
		GameTime.SetFixedTime(0);
		RunnerSaveGame.ClearWithoutSave();
		Cannon.SaveCheckpoint = true;
		Engine.RegisterAsset("HelmetSparks", () => { var s = new GameObject("HelmetSparks"); s.AddComponent<ParticleEmitter>(); return s; });
		var global = new GameObject("Global");
		global.AddComponent<GlobalTicker>();
		global.AddComponent<Ticker>();
		ingame = new GameObject("Ingame");
		ingame.AddComponent<Ticker>();
		Make("Main Camera", null).AddComponent<Camera>();
		var powerUps = Make("PowerUpManager", ingame.transform);
		Make("Bouncy", powerUps.transform).AddComponent<BounceAbility>();
		Make("DrillHead", powerUps.transform).AddComponent<DrillHeadAbility>().HotheadDebrisPrefab = Particles("Debris");
		Make("SlowMo", powerUps.transform).AddComponent<SlowMoAbility>();
		Make("Dive", powerUps.transform).AddComponent<DiveAbility>().ParticlesPrefab = Particles("DiveParticles");
		powerUps.AddComponent<PowerUpManager>();
		Make("BBInput", ingame.transform).AddComponent<BBInput>();
		var bbObject = Make("BulletBoy", ingame.transform);
		var collider = Make("Collider", bbObject.transform);
		var capsule = collider.AddComponent<CapsuleCollider>();
		capsule.isTrigger = true;
		capsule.radius = 0.3f;
		capsule.height = 1;
		collider.AddComponent<Rigidbody>().isKinematic = true;
		collider.AddComponent<CannoneerCollider>();
		Make("Trail", bbObject.transform).AddComponent<TrailRenderer>();
		bb = bbObject.AddComponent<BulletBoy>();
		bb.Character = MakeCharacter(bbObject.transform);
	}

	static Character MakeCharacter(Transform parent) {
		var g = Make("Character", parent);
		var character = g.AddComponent<Character>();
		character.Id = "BulletBoy";
		character.Mesh = Make("Mesh", g.transform);
		character.RagdollPrefab = new GameObject("Ragdoll");
		character.RagdollPrefab.SetActive(false);
		character.EndLevelCamera = Make("EndLevelCamera", g.transform).AddComponent<Camera>();
		var gear = Make("Gear", g.transform).AddComponent<BulletBoyGear>();
		gear.DrillHelmet = new[] { Make("DrillHelmet", gear.transform) };
		gear.BounceHelmet = new[] { Make("BounceHelmet", gear.transform) };
		gear.Helmet = Make("Helmet", gear.transform);
		gear.BallisticsLaser = Make("Laser", gear.transform);
		character.Gear = gear;
		character.CheerClip = character.FallClip = character.AuchClip = character.LongCheerClip = Clips(g.transform);
		return character;
	}

	static GameObject Particles(string name) {
		var prefab = new GameObject(name);
		prefab.AddComponent<ParticleSystem>();
		prefab.SetActive(false);
		return prefab;
	}

	static MainAudioClips Clips(Transform parent) {
		var clips = Make("Clips", parent).AddComponent<MainAudioClips>();
		clips.Clips = new MainAudioClips.ClipVariation[0];
		return clips;
	}

	/// <summary>
	/// A cannon aiming at the given angle (degrees clockwise from up), its barrel a trigger sphere.
	/// </summary>
	Cannon MakeCannon(string name, Transform parent, Vector3 position, float angle) {
		var g = Make(name, parent);
		g.transform.position = position;
		var barrel = Make("Barrel", g.transform);
		var sphere = barrel.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		sphere.radius = 1;
		barrel.AddComponent<CannonCollider>();
		var cannon = g.AddComponent<Cannon>();
		cannon.Rotation.Directions = new Direction[0];
		cannon.Rotation.ArbitraryDirections = new[] { angle };
		return cannon;
	}

	/// <summary>
	/// What Runner.ActivateLevel does to the scene ticker, then the character enters the start cannon.
	/// </summary>
	void Start(Cannon start) {
		var ticker = ingame.GetComponent<Ticker>();
		ticker.InitBehaviours();
		ticker.DoCheckpointReset();
		start.Enter(bb);
		Engine.Step(10);
	}

	Runner runner;
	Gui2 gui;

	/// <summary>
	/// The game booted through the host's builders, then the first level of the shipped data (or its
	/// endless City course) loaded as the splash loads it, with the given seed; its scene "RunnerCity"
	/// holds the given sections (tagged "End" when so named, else "A") instead of the host's.
	/// </summary>
	void RunWorld(int seed, params string[] sections) {
		RunWorld(seed, false, sections);
	}

	/// <summary>
	/// Levels made playable (and the first power-up tutorial done) before the level starts.
	/// </summary>
	int unlocked;

	void RunWorld(int seed, bool endless, params string[] sections) {
		global::World.Reset();
		KongregatePage.Install();
		Host.Scenes.RegisterAll();
		Host.Player.Out = System.IO.TextWriter.Null;
		Host.Player.Clear();
		Engine.RegisterScene("RunnerCity", () => {
			var holder = Make("Sections", new GameObject("RunnerCity").transform);
			holder.SetActive(false);
			foreach (var name in sections) Section(holder.transform, name, name.StartsWith("End") ? "End" : "A");
		});
		Host.Scenes.Start();
		Application.LoadLevelAdditive("GuiScene");
		Engine.Step(20);
		for (int i = 0; i < unlocked; i++) Playable(i);
		RunnerSaveGame.FirstPowerupTutorialComplete = unlocked > 0;
		Runner.NextSeed = seed;
		if (endless) {
			Runner.NextLoadResource = "endlessCity.yaml";
		} else {
			Runner.NextLoadLevel = 0;
		}
		LoadingScreen.Instance.LoadLevel("RunnerLevel");
		Engine.Step(40);
		runner = Runner.Instance;
		bb = BulletBoy.Instance;
		gui = Gui2.Instance;
		ingame = GameObject.Find("Ingame");
	}

	/// <summary>
	/// A section 20 wide: its start cannon at 0 aiming 45 degrees right, its End at 20; an end
	/// section carries a RunnerEndCannon at 0 instead.
	/// </summary>
	void Section(Transform holder, string name, string tag) {
		var section = Make(name, holder);
		var start = MakeCannon("Start", section.transform, Vector3.zero, 45);
		start.IsSafeStart = true;
		var end = Make("End", section.transform);
		end.transform.localPosition = new Vector3(20, 0, 0);
		var floor = Make("Floor", section.transform);
		floor.transform.localPosition = new Vector3(10, -5, 0);
		floor.AddComponent<BoxCollider>().size = new Vector3(20, 1, 4);
		if (tag == "End") {
			start.AutoFire = true;
			start.gameObject.AddComponent<RunnerEndCannon>();
		}
		section.AddComponent<MeshRenderer>();
		var runnerSection = section.AddComponent<RunnerSection>();
		runnerSection.Start = start.transform;
		runnerSection.End = end.transform;
		runnerSection.Tags = new[] { tag };
		runnerSection.PossibleEnds = new Transform[0];
	}

	[Fact]
	public void FiredCharacterLandsInTheNextCannon() {
		World();
		var first = MakeCannon("First", ingame.transform, Vector3.zero, 45);
		var next = MakeCannon("Next", ingame.transform, new Vector3(20, 0, 0), 45);
		Start(first);
		Assert.Equal(first, bb.CurrentCannon);

		BBInput.Instance.Fire();
		Engine.Step(2);
		Assert.Equal(CannoneerState.Flying, bb.State);
		Assert.Equal(first, bb.LastCannon);
		Assert.Null(first.Cannoneer);

		for (int i = 0; i < 150 && bb.CurrentCannon == null; i++) Engine.Step();
		Assert.Equal(next, bb.CurrentCannon);
		Assert.Equal(CannoneerState.Controlled, bb.State);
		Engine.Step(10);
		Assert.True(Vector3.Distance(next.ActualTransform.position, bb.transform.position) < 0.01f);
	}

	[Fact]
	public void AnObstacleInTheFlightKills() {
		World();
		var first = MakeCannon("First", ingame.transform, Vector3.zero, 45);
		var wall = Make("Wall", ingame.transform);
		wall.transform.position = new Vector3(6, 6, 0);
		wall.AddComponent<BoxCollider>().size = new Vector3(1, 4, 4);
		wall.AddComponent<Obstacle>();
		Start(first);

		BBInput.Instance.Fire();
		Engine.Step(2);
		for (int i = 0; i < 100 && bb.State == CannoneerState.Flying; i++) Engine.Step();
		Assert.Equal(CannoneerState.Dying, bb.State);
		Assert.Null(bb.CurrentCannon);
		Assert.True(bb.transform.position.x < 7);
	}

	[Fact]
	public void AnAutoFireCannonFiresAfterItsDelayWithoutInput() {
		World();
		var first = MakeCannon("First", ingame.transform, Vector3.zero, 90);
		first.AutoFire = true;
		first.AutoFireDelay = 0.5f;
		Start(first);
		Engine.Step(15);
		Assert.Equal(first, bb.CurrentCannon);
		Engine.Step(30);
		Assert.Equal(CannoneerState.Flying, bb.State);
		Assert.True(bb.trajectory.startSpeed.x > 19.9f);
	}

	[Fact]
	public void AControlCannonTurnsWhileHeldAndFiresOnRelease() {
		World();
		var first = MakeCannon("First", ingame.transform, Vector3.zero, 0);
		first.Rotation.ArbitraryDirections = new float[] { 0, 90 };
		first.Rotation.OverrideTimePerDirection = 0.5f;
		first.gameObject.AddComponent<CannonControl>();
		Start(first);
		var still = first.LogicRotation;
		Engine.Step(60);
		Assert.Equal(still, first.LogicRotation);

		BBInput.Instance.StartFiring(Vector3.zero);
		Engine.Step(40);
		Assert.Equal(first, bb.CurrentCannon);
		BBInput.Instance.StopFiring(Vector3.zero);
		Engine.Step(2);
		Assert.Equal(CannoneerState.Flying, bb.State);
		Assert.Equal(first, bb.LastCannon);
	}

	[Fact]
	public void ALevelLoadsWithTheSameSectionOrderForTheSameSeed() {
		RunWorld(42, "A1", "A2", "A3", "End");
		var order = string.Join(",", runner.CurrentScene.SectionSequence.ConvertAll(i => i.Section.name));
		Assert.Equal(42, runner.Seed);
		Assert.Equal(runner.CurrentScene.StartCannon, bb.CurrentCannon);
		Assert.EndsWith("End", order);
		Assert.True(gui.CounterView.Visible);

		RunWorld(42, "A1", "A2", "A3", "End");
		Assert.Equal(order, string.Join(",", runner.CurrentScene.SectionSequence.ConvertAll(i => i.Section.name)));
	}

	static void Playable(int index) {
		var save = RunnerSaveGame.GetLevel(index);
		save.Playable = true;
		RunnerSaveGame.SaveLevel(save);
	}

	/// <summary>
	/// Taps once seated and steps until the character sits in another cannon (or the time runs out).
	/// </summary>
	void FireAndLand() {
		var from = bb.CurrentCannon;
		BBInput.Instance.Fire();
		for (int i = 0; i < 200 && (bb.CurrentCannon == null || bb.CurrentCannon == from); i++) Engine.Step();
		Engine.Step(10);
	}

	/// <summary>
	/// An obstacle over the first section, in the way of the first shot.
	/// </summary>
	void ObstacleInFirstFlight() {
		var wall = Make("Wall", runner.CurrentScene.SectionSequence[0].Section.transform);
		wall.transform.localPosition = new Vector3(6, 6, 0);
		wall.AddComponent<BoxCollider>().size = new Vector3(1, 4, 4);
		wall.AddComponent<Obstacle>();
		Engine.Step();
	}

	[Fact]
	public void ReachingTheEndCannonSavesTheLevelCompleteTheNextPlayableAndTheCoinsThenNextGoesToTheMap() {
		RunWorld(7, "A1", "A2", "End");
		Playable(GameVars.EnableCoinsLevel - 1);
		RunnerSaveGame.FirstPowerupTutorialComplete = true;
		for (int i = 0; i < 20 && !runner.CurrentScene.IsEndCannon(bb.CurrentCannon); i++) FireAndLand();
		Assert.True(runner.CurrentScene.IsEndCannon(bb.CurrentCannon));

		for (int i = 0; i < 400 && !runner.LevelEnded; i++) Engine.Step();
		Engine.Step(5);
		Assert.True(runner.LevelEnded);
		Assert.True(RunnerSaveGame.GetLevel(0).Completed);
		Assert.True(RunnerSaveGame.GetLevel(1).Playable);
		Assert.Equal((int)(runner.RoundDistance * GameVars.CoinsPerMeterOnWin), RunnerSaveGame.TotalCoins);
		Assert.True(gui.WinView.Visible);

		// Next: back to the level map, the level kept in memory but hidden.
		gui.WinView.NextLevelButton.Click();
		Engine.Step(60);
		Assert.False(ingame.activeSelf);
		Assert.True(RunnerMenu.HasInstance());
		Assert.Equal(2, RunnerSaveGame.SelectedLevelNumber);
	}

	[Fact]
	public void DeathWithoutRevivesShowsTheLoseView() {
		RunWorld(7, "A1", "A2", "End");
		ObstacleInFirstFlight();
		BBInput.Instance.Fire();
		Engine.Step(200);
		Assert.Equal(CannoneerState.Dying, bb.State);
		Assert.True(gui.LoseView.Visible);
		Assert.False(BBInput.Instance.enabled);
		Assert.False(RunnerSaveGame.GetLevel(0).Completed);
	}

	[Fact]
	public void ARevivePaysRevivesAndSeatsTheCharacterInTheLastSafeCannon() {
		RunWorld(7, "A1", "A2", "End");
		Playable(GameVars.EnableRevivesLevel - 1);
		RunnerSaveGame.AddRevives(5 - RunnerSaveGame.Revives);
		FireAndLand();
		var safe = bb.CurrentCannon;
		Assert.Equal(runner.CurrentScene.SectionSequence[1].Section.Start, safe.transform);
		bb.HitSomething(safe.ActualTransform.GetComponent<Collider>());
		Engine.Step(120);
		Assert.True(gui.ReviveView.Visible);

		gui.ReviveView.ReviveButton.Click();
		Engine.Step(60);
		Assert.Equal(4, RunnerSaveGame.Revives);
		Assert.Equal(1, runner.ReviveCount);
		Assert.Equal(safe, bb.CurrentCannon);
		Assert.False(gui.LoseView.Visible);
	}

	[Fact]
	public void PauseStopsGameTimeAndTheFlightAndRetryStartsANewLayout() {
		RunWorld(7, "A1", "A2", "End");
		BBInput.Instance.Fire();
		Engine.Step(20);
		gui.PauseView.PauseButton.Click();
		float time = GameTime.FixedTime;
		var position = bb.transform.position;
		Engine.Step(30);
		Assert.True(GameTime.Paused);
		Assert.Equal(time, GameTime.FixedTime);
		Assert.Equal(position, bb.transform.position);

		gui.PauseView.ContinueButton.Click();
		Engine.Step(5);
		Assert.True(GameTime.FixedTime > time);
		Assert.NotEqual(position, bb.transform.position);

		gui.PauseView.PauseButton.Click();
		gui.PauseView.RetryButton.Click();
		Engine.Step(30);
		Assert.False(GameTime.Paused);
		Assert.NotEqual(7, runner.Seed);
		Assert.Equal(runner.CurrentScene.StartCannon, bb.CurrentCannon);
		Assert.Equal(CannoneerState.Controlled, bb.State);
		Assert.Equal(bb.CurrentCannon.ActualTransform.position, bb.transform.position);
	}

	[Fact]
	public void RetryAfterAFallSeatsTheCharacterInTheStartCannonAndItFiresAgain() {
		RunWorld(7, "A1", "A2", "End");
		BBInput.Instance.Fire();
		Engine.Step(20);
		bb.DieFalling("test");
		for (int i = 0; i < 600 && bb.transform.position.y > -100; i++) Engine.Step();
		Assert.True(gui.LoseView.Visible);

		gui.LoseView.RetryButton.Click();
		Engine.Step(60);
		Assert.Equal(runner.CurrentScene.StartCannon.ActualTransform.position, bb.transform.position);
		FireAndLand();
		Assert.Equal(runner.CurrentScene.SectionSequence[1].Section.Start, bb.CurrentCannon.transform);
	}

	[Fact]
	public void AnEndlessLossKeepsTheDistanceAsTheRecordAndPaysItsCoins() {
		RunWorld(3, true, "A1", "A2");
		for (int i = 0; i < 4; i++) FireAndLand();
		Assert.Equal(80f, bb.transform.position.x, 2);
		// Each shot keeps at least 70 units of sections ahead of the cannon fired from (x 60 last).
		var sequence = runner.CurrentScene.SectionSequence;
		Assert.True(sequence[sequence.Count - 1].Position.x + 20 >= 60 + 70);

		bb.HitSomething(bb.CurrentCannon.ActualTransform.GetComponent<Collider>());
		Engine.Step(150);
		Assert.True(gui.EndlessLoseView.Visible);
		Assert.Equal(80, RunnerSaveGame.GetLevelRecord("endlessCity.yaml"));
		Assert.Equal((int)(80 * GameVars.CoinsPerMeterOnWin), RunnerSaveGame.TotalCoins);
	}

	/// <summary>
	/// The run's power-up offer as the drill head level shows it, with the given coins.
	/// </summary>
	void OfferPowerUps(int coins) {
		RunWorld(7, "A1", "A2", "End");
		for (int i = 0; i < GameVars.EnableDrillHeadLevel; i++) Playable(i);
		RunnerSaveGame.FirstPowerupTutorialComplete = true;
		RunnerSaveGame.AddCoinsGame(coins);
		gui.PowerUpsView.ShowAnimated();
		gui.PowerUpsView.DrillHeadButton.Click();
		Engine.Step(3);
	}

	[Fact]
	public void BuyingTheDrillHeadWithEnoughCoinsStartsIt() {
		OfferPowerUps(GameVars.DrillHeadPrice + 50);
		Assert.Equal(50, RunnerSaveGame.TotalCoins);
		Assert.True(PowerUpManager.Instance.DrillHead.Enabled);
		Assert.True(bb.PowerupInvincible);
		Assert.False(gui.CoinStoreView.Visible);
	}

	[Fact]
	public void BuyingTheDrillHeadWithTooFewCoinsOpensTheCoinStoreInstead() {
		OfferPowerUps(GameVars.DrillHeadPrice - 1);
		Assert.Equal(GameVars.DrillHeadPrice - 1, RunnerSaveGame.TotalCoins);
		Assert.False(PowerUpManager.Instance.DrillHead.Enabled);
		Assert.True(gui.CoinStoreView.Visible);
	}

	[Fact]
	public void AComboOfLandingsPaysTheComboCoins() {
		unlocked = GameVars.EnableCoinsLevel;
		RunWorld(7, "A1", "A2", "End");
		FireAndLand();
		FireAndLand();
		Assert.Equal(0, RunnerSaveGame.TotalCoins);
		Engine.Step(100);
		Assert.Equal(Mathf.RoundToInt(Mathf.Pow(2, GameVars.ComboCoinsExponent) * GameVars.ComboCoinsFactor), RunnerSaveGame.TotalCoins);
	}

	[Fact]
	public void TheWallStartsWithTheFirstShotAndKillsWhoWaits() {
		RunWorld(7, "A1", "A2", "End");
		Engine.Step(120);
		Assert.Equal(CannoneerState.Controlled, bb.State);
		FireAndLand();
		for (int i = 0; i < 1200 && bb.State == CannoneerState.Controlled; i++) Engine.Step();
		Assert.Equal(CannoneerState.Dying, bb.State);
		Assert.True(runner.Wall.transform.position.x > 10);
	}

	/// <summary>
	/// The host's start on a new save, up to the splash.
	/// </summary>
	static void Boot() {
		global::World.Reset();
		KongregatePage.Install();
		Host.Scenes.RegisterAll();
		Host.Player.Out = System.IO.TextWriter.Null;
		Host.Player.Clear();
		Host.Scenes.Start();
		Application.LoadLevelAdditive("GuiScene");
		Host.Player.Step(20);
	}

	/// <summary>
	/// The player's path through the host: a new save boots to the splash, Continue loads the first level.
	/// </summary>
	[Fact]
	public void ContinueOnANewSavePlaysTheFirstLevelFromItsDataAndSeed() {
		Runner.NextSeed = 5;
		Boot();
		Host.Player.Press("ContinueButton");
		Host.Player.Step(90);

		var runner = Runner.Instance;
		Assert.Equal(5, runner.Seed);
		Assert.Equal(0, runner.LoadLevel);
		Assert.Equal("End", runner.CurrentScene.SectionSequence[runner.CurrentScene.SectionSequence.Count - 1].Section.name);
		var bulletBoy = BulletBoy.Instance;
		Assert.Equal(runner.CurrentScene.StartCannon, bulletBoy.CurrentCannon);
		Assert.True(Gui2.Instance.CounterView.Visible);

		InputDevice.PressKey(KeyCode.Space);
		Host.Player.Step(5);
		Assert.Equal(CannoneerState.Flying, bulletBoy.State);
		for (int i = 0; i < 200 && bulletBoy.State == CannoneerState.Flying; i++) Host.Player.Step(1);
		Assert.NotNull(bulletBoy.CurrentCannon);
		Assert.NotEqual(runner.CurrentScene.StartCannon, bulletBoy.CurrentCannon);
	}

	/// <summary>
	/// A replay handed to the host's game: its level and seed load and its recorded press fires the character at its time.
	/// </summary>
	[Fact]
	public void ARecordingReplaysItsLevelSeedAndPresses() {
		Boot();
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

	[Fact]
	public void BuyingBallisticsInTheStoreOwnsAndEquipsItForItsCoins() {
		RunWorld(7, "A1", "A2", "End");
		RunnerSaveGame.AddCoinsGame(GameVars.BallisticsPrice + 10);
		gui.PowerUpStoreView.ShowAnimated();
		Engine.Step(5);
		var item = Array.Find(gui.PowerUpStoreView.GetComponentsInChildren<PowerUpStoreItemView>(true), i => i.PowerUp.Id == "Ballistics");
		item.BuyButton.Click();
		Engine.Step(5);
		Assert.True(RunnerSaveGame.PowerUpOwned("Ballistics"));
		Assert.Equal("Ballistics", RunnerSaveGame.PowerUpEquip);
		Assert.Equal(10, RunnerSaveGame.TotalCoins);
	}
}
