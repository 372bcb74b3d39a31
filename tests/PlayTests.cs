using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The run: cannons seating and firing the character, flights, landings and deaths.
/// </summary>
public class PlayTests {
	GameObject ingame;
	BulletBoy bb;

	static GameObject Make(string name, Transform parent) {
		var g = new GameObject(name);
		if (parent != null) g.transform.parent = parent;
		return g;
	}

	/// <summary>
	/// The objects a run needs around the character, built as the level's prefabs would be.
	/// </summary>
	void World() {
		Engine.Reset();
		GameTime.Resume();
		GameTime.NormalSpeedAll();
		GameTime.SetFixedTime(0);
		RunnerSaveGame.Store = new SaveGameStore();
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
		gear.DrillHelmet = new GameObject[0];
		gear.BounceHelmet = new GameObject[0];
		gear.Helmet = Make("Helmet", gear.transform);
		gear.BallisticsLaser = Make("Laser", gear.transform);
		character.Gear = gear;
		character.CheerClip = character.FallClip = character.AuchClip = character.LongCheerClip = Clips(g.transform);
		return character;
	}

	static MainAudioClips Clips(Transform parent) {
		var clips = Make("Clips", parent).AddComponent<MainAudioClips>();
		clips.Clips = new MainAudioClips.ClipVariation[0];
		return clips;
	}

	/// <summary>
	/// A cannon aiming at the given angle (degrees clockwise from up), its barrel a trigger sphere.
	/// </summary>
	Cannon MakeCannon(string name, Vector3 position, float angle) {
		var g = Make(name, ingame.transform);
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

	[Fact]
	public void FiredCharacterLandsInTheNextCannon() {
		World();
		var first = MakeCannon("First", Vector3.zero, 45);
		var next = MakeCannon("Next", new Vector3(20, 0, 0), 45);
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
		var first = MakeCannon("First", Vector3.zero, 45);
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
		var first = MakeCannon("First", Vector3.zero, 90);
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
		var first = MakeCannon("First", Vector3.zero, 0);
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
}
