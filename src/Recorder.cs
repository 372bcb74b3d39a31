/*
 * Records a level run's inputs and section outcomes, and replays a stored run. While recording,
 * touches and revives are appended as rows of time, kind, x, y and z. Section results collect in
 * one reused AnalyticsEvent, which a fail or success serializes into Data and sends through
 * Analytics.LogEvent. To replay, PlayRecording puts parsed JSON into NextRecording and loads the
 * level. Awake then takes that recording and sets the seed, and Init starts Reproduce, which
 * delivers each row once game time reaches its timestamp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using Pomelo;
using UnityEngine;

public class Recorder : SingletonMonoBehaviour<Recorder>
{
	/// <summary>
	/// True only between LevelStart and a fail or success, and never while replaying or while a
	/// replay is queued.
	/// </summary>
	bool Recording
	{
		get { return recording != null && !reproducing && NextRecording == null; }
	}

	/// <summary>
	/// Stored as a float in the second column of each row and cast back through int on replay, so
	/// the member order must stay fixed.
	/// </summary>
	enum InputType
	{
		Down,
		Move,
		Up,
		Revive,
	}

	/// <summary>
	/// Reused across levels and passed by value to LogEvent. LevelStart clears the LevelEvents
	/// list, which every copy shares.
	/// </summary>
	AnalyticsEvent analyticsEvent = new AnalyticsEvent()
	{
		Type = "Level",
		LevelEvents = new List<AnalyticsLevelEvent>(100)
	};

	/// <summary>
	/// Static, so it outlives the scene load that PlayRecording starts. Awake takes it and clears
	/// it.
	/// </summary>
	public static Dictionary<string, object> NextRecording;

	bool reproducing;
	Dictionary<string, object> recording;
	List<List<float>> inputs;
	bool slowmo;
	RunnerScene.SectionInstance lastSectionInstance;

	protected override void Awake()
	{
		base.Awake();

		if (NextRecording != null)
		{
			reproducing = true;
			recording = NextRecording;
			NextRecording = null;
			// Each row becomes a List<float> through Float, which turns any value that is not a
			// double or a long into 0.
			inputs = ((List<object>)recording["inputs"]).Cast<List<object>>().Select(l => l.Select(o => Float(o)).ToList()).ToList();
			Runner.NextSeed = Int(recording["levelSeed"]);
		}
	}

	/// <summary>
	/// The replay starts after the first checkpoint reset (Init's), which stops this behaviour's coroutines.
	/// </summary>
	public override void Init()
	{
		base.Init();

		if (reproducing)
			RunCoroutine(Reproduce());
	}

	public void LevelStart()
	{
		if (reproducing || NextRecording != null)
			return;

		if (!Runner.HasInstance())
		{
			Debug.LogError("Recorder couldn't find Runner");
			return;
		}

		recording = new Dictionary<string, object>();
		// Stored 1-based: load index 0 records level 1, and PlayRecording subtracts 1 to get the
		// index back.
		recording["level"] = analyticsEvent.Level = Runner.Instance.LoadLevel + 1;
		recording["levelSeed"] = Runner.Instance.Seed;
		recording["levelDistance"] = Runner.Instance.TotalDistance;
		recording["startGameTime"] = GameTime.FixedTime;
		recording["screenSize"] = new List<int> {Screen.width, Screen.height};
		// The dictionary holds this same list, so later appends appear in the serialized
		// recording.
		recording["inputs"] = inputs = new List<List<float>>();

		analyticsEvent.LevelEvents.Clear();
		lastSectionInstance = null;
		slowmo = false;
	}

	public void TouchDown(Vector3 p)
	{
		if (!Recording)
			return;
		inputs.Add(new List<float> {GameTime.FixedTime, (float) InputType.Down, p.x, p.y, p.z});
	}

	public void TouchUp(Vector3 p)
	{
		if (!Recording)
			return;
		inputs.Add(new List<float> {GameTime.FixedTime, (float) InputType.Up, p.x, p.y, p.z});
	}

	public void TouchMove(Vector3 p)
	{
		if (!Recording)
			return;
		inputs.Add(new List<float> {GameTime.FixedTime, (float) InputType.Move, p.x, p.y, p.z});
	}

	public void EnterCannon(Cannon cannon)
	{
		if (!Recording || !Runner.HasInstance())
			return;

		var instance = Runner.Instance.CurrentSectionInstanceFor(cannon.transform);
		// A section counts as passed when a cannon in another section is entered. The first cannon
		// only sets the baseline.
		if (instance != lastSectionInstance && lastSectionInstance != null)
			AddLevelEvent(lastSectionInstance, "success");
		lastSectionInstance = instance;
	}

	public void Revive(RunnerScene.SectionInstance instance)
	{
		if (!Recording || !Runner.HasInstance())
			return;

		inputs.Add(new List<float> {GameTime.FixedTime, (float) InputType.Revive, 0, 0, 0});

		// The section in play is marked failed. The revive section then becomes current and gets a
		// revive entry.
		if (lastSectionInstance != null)
			AddLevelEvent(lastSectionInstance, "fail");
		lastSectionInstance = instance;
		AddLevelEvent(lastSectionInstance, "revive");
	}

	public void SlowMoStart()
	{
		if (!Recording)
			return;
		slowmo = true;
	}

	public void LevelFail(float distance)
	{
		if (!Recording)
			return;
		if (lastSectionInstance != null)
			AddLevelEvent(lastSectionInstance, "fail");

		recording["levelSuccess"] = false;
		recording["distance"] = distance;
		recording["endSection"] = Runner.Instance.CurrentSectionName;
		recording["lastTrajectory"] = new Dictionary<string, object>
		{
			{"time", BulletBoy.trajectory.startTime},
			{"startPosition", BulletBoy.trajectory.startPosition},
			{"startSpeed", BulletBoy.trajectory.startSpeed},
			{"noGravityTime", BulletBoy.trajectory.noGravityTime},
			{"gravity", BulletBoy.trajectory.gravity}
		};

		// Walks up to the nearest ancestor that carries a RunnerSection and stores its name.
		// Nothing is stored if no such ancestor exists.
		if (this.BulletBoy.LastCannon != null)
		{
			var t = this.BulletBoy.LastCannon.transform.parent;
			while (t != null && t.GetComponent<RunnerSection>() == null)
				t = t.parent;
			if (t != null)
				recording["lastCannonSection"] = t.name;
		}

		SaveRecording();

		// Clearing these ends recording, so later touches and a second fail or success are ignored
		// until the next LevelStart.
		recording = null;
		inputs = null;
	}

	public void LevelSuccess(float distance)
	{
		if (!Recording)
			return;

		recording["levelSuccess"] = true;
		recording["distance"] = distance;

		SaveRecording();

		recording = null;
		inputs = null;
	}

	void AddLevelEvent(RunnerScene.SectionInstance sectionInstance, string value)
	{
		analyticsEvent.LevelEvents.Add(new AnalyticsLevelEvent
		{
			Scene = Runner.HasInstance() ? Runner.Instance.CurrentScene.Name : string.Empty,
			Section = sectionInstance.Section.name,
			Value = value,
			SlowMo = slowmo
		});
		slowmo = false;
	}

	void SaveRecording()
	{
		try
		{
			analyticsEvent.PowerUp = string.Empty;
			// Builds a space-separated list, so ability ids X then Y give "X Y".
			foreach (var power in PowerUpManager.Instance.previousAbilities)
			{
				if (analyticsEvent.PowerUp.Length > 0)
					analyticsEvent.PowerUp += " ";
				analyticsEvent.PowerUp += power.AbilityId;
			}

			analyticsEvent.Data = Json.Serialize(recording);
			if (recording["levelSuccess"] != null)
				analyticsEvent.LevelSuccess = (bool) recording["levelSuccess"];

			if (recording["distance"] != null)
				analyticsEvent.Value = Mathf.RoundToInt((float) recording["distance"]);

			Analytics.LogEvent(analyticsEvent);
		}
		catch (Exception e)
		{
			// Logged as an error, which Analytics.ApplicationLog turns into a separate Error
			// event.
			Debug.LogError(e);
		}
	}

	public static void PlayRecording(string recording)
	{
		NextRecording = (Dictionary<string, object>) Json.Deserialize(recording);
		Runner.NextLoadLevel = Int(NextRecording["level"]) - 1;

		object o;
		NextRecording.TryGetValue("powerUp", out o);

		LoadingScreen.Instance.LoadLevel("RunnerLevel");
	}

	IEnumerator Reproduce()
	{
		// Rewinds game time to the recorded start so that row timestamps compare directly with
		// GameTime.FixedTime.
		GameTime.SetFixedTime(Float(recording["startGameTime"]));
		for (var i = 0; i < inputs.Count; i++)
		{
			var input = inputs[i];
			// Waits one update at a time until the row is due. Rows that are already due are
			// delivered in the same update.
			while (input[0] > GameTime.FixedTime)
				yield return TickerWait.ForUpdate(TickerPriority.First);

			var p = new Vector3(input[2], input[3], input[4]);
			switch ((InputType) (int) input[1])
			{
				case InputType.Down:
					BBInput.Instance.TouchDown(p);
					break;
				case InputType.Up:
					BBInput.Instance.TouchUp(p);
					break;
				case InputType.Move:
					BBInput.Instance.TouchMove(p);
					break;
				case InputType.Revive:
					Gui2.Instance.ReviveView.Revive(1);
					break;
			}
		}
	}

	/// <summary>
	/// Handles only the two boxed number types checked here; anything else, including null, gives
	/// 0. Doubles truncate, so 3.9 gives 3.
	/// </summary>
	static int Int(object o)
	{
		if (o is double)
			return (int) (double) o;
		if (o is long)
			return (int) (long) o;
		return 0;
	}

	static float Float(object o)
	{
		if (o is double)
			return (float) (double) o;
		if (o is long)
			return (long)o;
		return 0;
	}
}
