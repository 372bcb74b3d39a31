/*
 * Draws a laser sight from BulletBoy while the ability runs. Each tick, the beam is shown only
 * when BulletBoy sits in a cannon that is not on its enter trajectory and the main renderer is
 * visible. A 20-unit ray is then cast along BulletBoy's local up, and the beam end point is moved
 * to the nearest cannon or obstacle it hits.
 */
using System.Collections;
using UnityEngine;

public class BallisticsAbility : Ability
{
	public const string IdStatic = "Ballistics";

	public override string AbilityId { get { return IdStatic; } }

	public override IEnumerator Activate()
	{
		BulletBoy.Instance.Gear.BallisticsLaser.SetActive(true);
		var laserBeam     = GameObjectExtension.FindChild(BulletBoy.Instance.Gear.BallisticsLaser.transform, "LaserBeam").gameObject;
		var laserEndPoint = GameObjectExtension.FindChild(BulletBoy.Instance.Gear.BallisticsLaser.transform, "BoneBallistics2").gameObject;

		var mainBulletBoyRenderer = BulletBoy.Instance.GetComponentInChildren<Renderer>();
		// Loops for as long as the coroutine is kept running, because nothing inside breaks out.
		while (true)
		{
			laserBeam.GetComponent<Renderer>().enabled =
				BulletBoy.Instance.CurrentCannon != null &&
					!BulletBoy.Instance.CurrentCannon.OnEnterTrajectory && mainBulletBoyRenderer.enabled;
			if (laserBeam.GetComponent<Renderer>().enabled)
			{
				var position  = BulletBoy.Instance.transform.position;
				var direction = BulletBoy.Instance.transform.TransformDirection(Vector3.up);
				var hits      = Physics.RaycastAll(position, direction, 20);
				// Starts at full range, so the beam reaches 20 units whenever no hit qualifies.
				laserEndPoint.transform.position = position + direction.normalized * 20;
				var distance = float.PositiveInfinity;
				for (int i = 0; i < hits.Length; i++)
				{
					var hit = hits[i];
					// Skips the cannon BulletBoy is sitting in, which would otherwise always be
					// the first hit.
					if (hit.collider == BulletBoy.Instance.CurrentCannon.ActualTransform.GetComponent<Collider>())
					{
						continue;
					}

					// Only cannons and obstacles stop the beam; every other collider lets it pass
					// through.
					if (hit.collider.transform.GetComponentInParent<Cannon>() == null &&
						!Obstacle.IsObstacle(hit.collider.gameObject))
					{
						continue;
					}

					// Keeps the nearest qualifying hit. The end point is pushed past it by the
					// collider's smallest half-extent: extents of (1, 0.5, 2) place it 0.5 beyond
					// the hit point.
					if (hit.distance < distance)
					{
						var size = Mathf.Min(Mathf.Min(hit.collider.bounds.extents.x,
							hit.collider.bounds.extents.y), hit.collider.bounds.extents.z);
						distance = hit.distance;
						laserEndPoint.transform.position = position + direction.normalized * (distance + size);
					}
				}
				// Scrolls the smoke texture diagonally by 0.1 per second of game time.
				laserBeam.GetComponent<Renderer>().material.SetVector("_SmokeOffset", GameTime.FixedTime * new Vector3(-1, -1, 0) * .1f);
			}
			yield return TickerWait.ForUpdate(TickerPriority.First);
		}
	}
}
