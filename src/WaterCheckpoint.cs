/*
 * Stores, in a static value shared by all instances, the CannonWaterPath position at which
 * BulletBoy touched this trigger. On checkpoint reset it writes that value back as the path's
 * StartOffset.
 */
using UnityEngine;

public class WaterCheckpoint : BaseMonoBehaviour
{
    private static float Checkpoint;
    CannonWaterPath waterPath;
    
    void OnTriggerEnter(Collider other)
    {
        if (Cannoneer.FromCollider(other) != BulletBoy) return;
        waterPath = waterPath ?? (CannonWaterPath)FindObjectOfType(typeof(CannonWaterPath));
        if (waterPath)
        {
            Checkpoint = waterPath.CurrentPosition;
        }

    }

    public override void CheckpointReset()
    {
        base.CheckpointReset();
        if (waterPath)
        {
            waterPath.StartOffset = Checkpoint;
        }
    }
}
