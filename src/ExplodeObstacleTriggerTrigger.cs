/*
 * Calls Explode on the linked ExplodeObstacleTrigger when BulletBoy enters this trigger; a null
 * link is ignored.
 */
using UnityEngine;

public class ExplodeObstacleTriggerTrigger : BaseMonoBehaviour
{
	public ExplodeObstacleTrigger ExplodeObstacle;
	
	private void OnTriggerEnter(Collider other)
	{
		if (Cannoneer.FromCollider(other) == BulletBoy && ExplodeObstacle != null)
		{
			ExplodeObstacle.Explode();
		}
	}
}
