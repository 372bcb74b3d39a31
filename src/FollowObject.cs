using UnityEngine;

/// <summary>
/// Copies Followee's position and rotation every BeforeCannon tick, registered in Init.
/// </summary>
public class FollowObject : BaseMonoBehaviour {

    public Transform Followee;

    public override void Init() {
        base.Init();
        LocalTicker.Add(TickerPriority.BeforeCannon, Tick);
    }

    void Tick() {
        transform.position = Followee.position;
        transform.rotation = Followee.rotation;
    }
}
