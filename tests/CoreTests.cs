using System.Collections;
using UnityEngine;
using Xunit;

public class CoreTests
{
	/// <summary>A behaviour that waits on the ticker as the game's behaviours do.</summary>
	class Waiter : BaseMonoBehaviour
	{
		public float ResumedAt = -1;

		public void Wait(float seconds)
		{
			RunCoroutine(WaitCoroutine(seconds));
		}

		IEnumerator WaitCoroutine(float seconds)
		{
			yield return TickerWait.ForSeconds(seconds);
			ResumedAt = GameTime.FixedTime;
		}
	}

	/// <summary>A new world with the object that carries the global ticker.</summary>
	static void NewWorld()
	{
		Engine.Reset();
		GameTime.NormalSpeedAll();
		GameTime.Resume();
		var global = new GameObject("GlobalTicker");
		global.AddComponent<GlobalTicker>();
		global.AddComponent<Ticker>();
	}

	[Fact]
	public void CoroutineWaitingForSecondsResumesAtThatGameTime()
	{
		NewWorld();
		var waiter = new GameObject("Waiter").AddComponent<Waiter>();
		var start = GameTime.FixedTime;
		waiter.Wait(0.5f);

		Engine.Step(25);
		Assert.Equal(-1, waiter.ResumedAt);
		Engine.Step(10);
		Assert.InRange(waiter.ResumedAt, start + 0.5f, start + 0.5f + GameTime.FixedDelta);
	}

	[Fact]
	public void HigherSlowMotionWinsAndNormalSpeedRestoresTheOther()
	{
		NewWorld();
		GameTime.Slow(0.5f, SlowMoPriority.Trigger);
		GameTime.Slow(2, SlowMoPriority.Highest);
		Assert.Equal(2, Time.timeScale);

		GameTime.NormalSpeed(SlowMoPriority.Highest);
		Assert.Equal(0.5f, Time.timeScale);
		Assert.Equal(GameTime.originalFixedDelta * 0.5f, GameTime.FixedDelta);
		var start = GameTime.FixedTime;
		Engine.Step(60);
		Assert.InRange(GameTime.FixedTime - start, 0.48f, 0.52f);
	}

	[Fact]
	public void PauseStopsTicksAndResumeRestartsThem()
	{
		NewWorld();
		var ticks = 0;
		GlobalTicker.Ticker.Add(TickerPriority.First, () => ticks++);
		Engine.Step(10);
		Assert.True(ticks > 0);

		GameTime.Pause();
		var paused = ticks;
		Engine.Step(10);
		Assert.Equal(paused, ticks);

		GameTime.Resume();
		Engine.Step(10);
		Assert.True(ticks > paused);
	}

	[Fact]
	public void ZoneTicksOnlyWhileTheCharacterIsNear()
	{
		NewWorld();
		var scene = new GameObject("Ingame");
		scene.AddComponent<Ticker>();
		var section = new GameObject("Section");
		section.transform.parent = scene.transform;
		var zone = section.AddComponent<Zone>();
		zone.UpdateBounds();
		var ticks = 0;
		section.GetComponent<TickerBase>().Add(TickerPriority.Cannon, () => ticks++);
		var character = new GameObject("BulletBoy");
		character.AddComponent<BulletBoy>();

		character.transform.position = new Vector3(500, 0, 0);
		Engine.Step(10);
		Assert.False(zone.ZoneEnabled);
		Assert.Equal(0, ticks);

		character.transform.position = new Vector3(5, 0, 0);
		Engine.Step(10);
		Assert.True(zone.ZoneEnabled);
		Assert.True(ticks > 0);

		character.transform.position = new Vector3(500, 0, 0);
		Engine.Step(2);
		var far = ticks;
		Engine.Step(10);
		Assert.False(zone.ZoneEnabled);
		Assert.Equal(far, ticks);
	}
}
