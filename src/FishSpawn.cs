/*
 * While BulletBoy stays in the trigger, spawns a fish every Delay seconds. Each fish gets Offset
 * ahead of the path's current position, the spawn time and the motion settings, and all fields are
 * set before the fish's Start runs its first Tick.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class FishSpawn : BaseMonoBehaviour {

	public GameObject FishPrefab;
    public CannonWaterPath CannonWaterPath;

    public float Delay;
    public float Offset;

    public float Speed;
    public float Amplitude;

    IEnumerator spawnCoroutine;

    void OnTriggerEnter(Collider other) {
        if (Cannoneer.FromCollider(other) == BulletBoy) {
            spawnCoroutine = Spawn();
            RunCoroutine(spawnCoroutine);
        }
    }

    void OnTriggerExit(Collider other) {
        if (Cannoneer.FromCollider(other) == BulletBoy) {
            // Stops the most recent spawn loop; fish already spawned keep going.
            HaltCoroutine(spawnCoroutine);
        }
    }

    IEnumerator Spawn() {
        while (true) {
            var fishGo = Instantiate(FishPrefab) as GameObject;
            var fish   = fishGo.GetComponent<Fish>();
            fish.CannonWaterPath = CannonWaterPath;
            fish.StartOffset     = CannonWaterPath.CurrentPosition + Offset;
            fish.StartTime       = GameTime.FixedTime;
            fish.Speed           = Speed;
            fish.Amplitude       = Amplitude;
            yield return TickerWait.ForSeconds(Delay, TickerPriority.First);
        }
    }
}
