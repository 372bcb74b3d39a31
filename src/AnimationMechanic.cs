/*
 * Poses the object by sampling its Animation clip at a time computed from game time, and ticks
 * before the cannon step. When WaitUntilEnter is set, each reset holds frame zero until that
 * cannon's OnEnter restarts the clock.
 */
using UnityEngine;

public class AnimationMechanic : BaseMonoBehaviour
{
	public float StartTime;
	public float Speed = 1;
	public float Period;
	public Cannon WaitUntilEnter;

	bool wait;

	public override void Init()
	{
		base.Init();
		LocalTickerAdd(TickerPriority.BeforeCannon, Tick);
	}

	public override void CheckpointReset()
	{
		base.CheckpointReset();

		if( WaitUntilEnter != null )
		{
			wait = true;
			// Removing the handler first keeps repeated resets from stacking it.
			WaitUntilEnter.OnEnter -= OnEnterWaitCannon;
			WaitUntilEnter.OnEnter += OnEnterWaitCannon;
		}
	}

	public override void ReviveReset()
	{
		CheckpointReset();

		if (WaitUntilEnter != null && WaitUntilEnter.Cannoneer == BulletBoy)
			OnEnterWaitCannon();
	}

	void OnEnterWaitCannon()
	{
		WaitUntilEnter.OnEnter -= OnEnterWaitCannon;
		wait = false;
		StartTime = GameTime.FixedTime;
	}

	public void Tick()
	{
		if (wait)
		{
			GetComponent<Animation>().clip.SampleAnimation(gameObject, 0);
		}
		else
		{
			var time = (GameTime.FixedTime - StartTime) * Speed;

			if (Period > 0)
			{
				// Wraps elapsed time into one period and scales it to the clip length. For
				// example, with Period 2 and a 4 s clip, a time of -0.5 becomes 1.5, which maps to
				// 3 s.
				while (time <= 0)
					time += Period;
				time %= Period;
				time = time/Period * GetComponent<Animation>().clip.length;
			}

			GetComponent<Animation>().clip.SampleAnimation(gameObject, time);
		}
	}
}
