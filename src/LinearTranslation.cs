/*
 * Drives this object to translation.AtTime(GameTime.FixedTime) each Cannon-priority tick. It
 * writes localPosition directly or, when a Rigidbody is present, the rigidbody's world position.
 */
using UnityEngine;

public class LinearTranslation : BaseMonoBehaviour
{
    public GameObjectTranslation translation;

    protected override void Start()
    {
        base.Start();
        if (GetComponent<Rigidbody>() != null)
            LocalTickerAdd(TickerPriority.Cannon, RigidbodyTick);
        else
            LocalTickerAdd(TickerPriority.Cannon, Tick);
    }

    public void Tick()
    {
        transform.localPosition = translation.AtTime(GameTime.FixedTime);
    }

    public void RigidbodyTick()
    {
        // The offset is added to the parent's world position without the parent's rotation or
        // scale, and this path requires a parent.
        GetComponent<Rigidbody>().position = transform.parent.position + translation.AtTime(GameTime.FixedTime);
    }
}
