/*
 * Acts as an autopilot that fires the current cannon. A First-priority local ticker decides each
 * tick whether to start one firing coroutine. The flag firing is set by each coroutine and stays
 * set after it ends. It clears only when a tick finds the component disabled, no current cannon,
 * or an AutoFire cannon. A cannon's AutoBulletBoyConfig picks the timing when present. Otherwise
 * the target is the nearest cannon or section end to the right.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AutoBulletBoy : BaseMonoBehaviour
{
	private bool firing;

	protected override void Start()
	{
		base.Start();

		LocalTickerAdd( TickerPriority.First, Tick );
	}

	public void Stop()
	{
		StopCoroutines();
	}
	
	private void Tick()
	{
		if( !enabled ||
			BulletBoy.CurrentCannon == null ||
			BulletBoy.CurrentCannon.AutoFire )
		{
			firing = false;
			return;
		}
		if( firing )
		{
			return;
		}

		Cannon cannon = BulletBoy.CurrentCannon;

		AutoBulletBoyConfig config = cannon.GetComponent<AutoBulletBoyConfig>();

		// Priority is Doors, then Target, then FireTimes. An empty FireTimes array falls through
		// to the search below.
		if( config )
		{
			if( config.Doors != null )
			{
				RunCoroutine( FireDoors( config.Doors ));
				return;
			}
			else if( config.Target != null )
			{
				RunCoroutine( Fire( config.Target ));
				return;
			}
			else if( config.FireTimes.Length > 0 )
			{
				RunCoroutine( FireInTime( config.FireTimes ));
				return;
			}
		}

		var section = cannon.transform.parent;
		// Climbs to the nearest ancestor that has a RunnerSection. The search gives up silently if
		// none exists.
		while( section != null && section.GetComponent<RunnerSection>() == null )
		{
			section = section.transform.parent;
		}
		if( section == null )
		{
			return;
		}

		var targetTransforms = new List<Transform>();
		foreach( var c in section.GetComponentsInChildren<Cannon>() )
		{
			targetTransforms.Add( c.ActualTransform );
		}
		targetTransforms.Add( section.GetComponent<RunnerSection>().End );

		// Keeps the smallest positive x offset. With the cannon at x=10 and candidates at 8, 10,
		// 14 and 30, the target is 14. The cannon itself, at offset 0, is skipped.
		Transform target = null;
		float minDistance = float.PositiveInfinity;
		for( int i = 0; i < targetTransforms.Count; i++ )
		{
			var transform = targetTransforms[i];
			float distance = transform.position.x - cannon.transform.position.x;

			if( distance <= 0 )
			{
				continue;
			}
			if( distance < minDistance )
			{
				target = transform;
				minDistance = distance;
			}
		}

		if( target == null )
		{
			Debug.Log( "Can't find target" );
			return;
		}

		RunCoroutine( Fire( target ));
	}

	public override void CheckpointReset()
	{
	}

	IEnumerator Fire( Transform target )
	{
		firing = true;
		Cannon cannon = BulletBoy.CurrentCannon;
		bool cannonControl = cannon.GetComponent<CannonControl>() != null;

		// CannonControl cannons get a hold that starts now and is released once aimed. Other
		// cannons get one press and release through Fire.
		if( cannonControl )
		{
			BBInput.Instance.StartFiring( Vector3.zero );
		}
		while( true )
		{
			// If the current cannon changes while aiming, this ends without firing and lets go of a
			// started hold.
			if( BulletBoy.CurrentCannon != cannon )
			{
				Debug.Log( "AutoBulletBoy unexpected fire" );
				if( cannonControl )
				{
					BBInput.Instance.StopFiring( Vector3.zero );
				}
				break;
			}

			Vector3 delta = target.position - cannon.ActualTransform.position;
			Quaternion targetDir = Quaternion.FromToRotation( Vector3.up, delta );

			var dir = cannon.ActualTransform.rotation;

			// Aimed means the cannon's up axis is within 10 degrees of the direction to the
			// target.
			if( Quaternion.Angle( dir, targetDir ) < 10.0f )
			{
				if( cannonControl )
				{
					BBInput.Instance.StopFiring( Vector3.zero );
				}
				else
				{
					BBInput.Instance.Fire();
				}
				yield break;
			}
			yield return TickerWait.ForUpdate();
		}
	}
	
	IEnumerator FireInTime( AutoBulletBoyConfig.FireTime[] fireTimes )
	{
		firing = true;
		Cannon cannon = BulletBoy.CurrentCannon;
		bool cannonControl = cannon.GetComponent<CannonControl>() != null;

		if( cannonControl )
		{
			BBInput.Instance.StartFiring( Vector3.zero );
		}
		while( true )
		{
			for( int i = 0; i < fireTimes.Length; i++ )
			{
				var ft = fireTimes[i];

				// Phase within the period: with Period 2, PeriodOffset 0.5 and FixedTime 0.2, t is
				// -0.3, then 1.7. The loop lifts negative values first, because C# % keeps the
				// dividend's sign.
				float t = GameTime.FixedTime - ft.PeriodOffset;
				while( t < 0 )
				{
					t += ft.Period;
				}
				t %= ft.Period;

				if( t >= ft.StarTime && t < ft.EndTime )
				{
					if( cannonControl )
					{
						BBInput.Instance.StopFiring( Vector3.zero );
					}
					else
					{
						BBInput.Instance.Fire();
					}
					yield break;
				}
			}
			yield return TickerWait.ForUpdate();
		}
	}

	IEnumerator FireDoors( DoubleDoor doors )
	{
		firing = true;
		// The window is 55–60% of the door cycle, shifted by the door delay. With Period 4, fire
		// happens while the phase lies in [2.2, 2.4).
		yield return TickerWait.ForCoroutine( FireInTime( new AutoBulletBoyConfig.FireTime[] {
				new AutoBulletBoyConfig.FireTime {
					Period = doors.Period,
					PeriodOffset = doors.Delay,
					StarTime = doors.Period * 0.55f,
					EndTime = doors.Period * 0.6f
				}
			}));
	}
}
