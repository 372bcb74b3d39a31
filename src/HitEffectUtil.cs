/*
 * Spawns a copy of a hit-effect prefab at a contact point, moved half a unit toward negative z,
 * and plays one hit sound chosen by what was hit. The first choice is the obstacle's own HitAudio.
 * Next comes a bat sound for colliders named with "Bat" or "GeneratedBat". Then a bouncer sound
 * sized by the collider's bounds. Otherwise a random bounce sound plays while the Bouncy power-up
 * is on, and a default hit sound plays when it is off.
 */
using System;
using UnityEngine;

public static class HitEffectUtil
{
	static System.Random random = new System.Random();

    public static void Play(GameObject hitEffect, Collider collider, Vector3 point) {
        hitEffect = (GameObject) GameObject.Instantiate(hitEffect);

        hitEffect.GetComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = false;
        hitEffect.transform.position = point + new Vector3(0,0,-0.5f);
        hitEffect.SetActive(true);

        Obstacle obs = null;
        if(collider != null) {
            obs = Obstacle.GetObstacle(collider.gameObject);
        }

        if (obs != null && !String.IsNullOrEmpty(obs.HitAudio))
        {
            MainAudio.PlaySound(obs.HitAudio);
        }
        else
        {

            if (collider != null)
            {
                if (collider.name.StartsWith("Bat") || collider.name.StartsWith("GeneratedBat"))
                {
                    MainAudio.PlaySound("BatHit");
                    return;
                }
            }

            if (collider != null && Bouncer.GetBouncer(collider.gameObject) != null)
			{
				// The product of the bounds' sides is used as the volume; a 2×2×2 bouncer gives 8,
				// which is above 6, so "BounceHitLarge" plays.
				float volume = collider.bounds.size.x * collider.bounds.size.y * collider.bounds.size.z;
				string sound = volume > 6 ? "BounceHitLarge" : "BounceHit";
                MainAudio.PlaySound(sound);
                return;
            }

            if(PowerUpManager.Instance.Bouncy.Enabled) {
                // Without a specific target, the two bounce sounds are picked with roughly even
                // odds.
                string sound = random.Next() % 2 == 0 ? "BounceHitLarge" : "BounceHit";
                MainAudio.PlaySound(sound);
            } else {
                MainAudio.PlaySound("BulletBoyHit");
            }
        }
    }
}
