/*
 * Slides a shield along the segment From to To, measured from its starting position, so that it
 * tracks the player's projection onto that line. Movement is smoothed with SmoothDamp. A button
 * press gives it a Rigidbody and a push, which ends the tracking, and its Bouncer is removed 0.1 s
 * later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LinearShield : BaseMonoBehaviour
{
    public Vector3 From, To;
    Vector3 absoluteFrom;
    Vector3 direction;

    float currentAlpha;
    float currentSpeed;
    public float AccelerationTime = 0.2f;
    public float MaxSpeed = 100;

    Transform bulletBoy;

    protected override void Start()
    {
        bulletBoy = GameObject.Find("BulletBoy").transform;
        absoluteFrom = From + transform.position;
        direction = To - From;
    }

    void FixedUpdate()
    {
        if (GetComponent<Rigidbody>() != null) return;
        // Projects the player onto the segment as a fraction of its length. For direction
        // (10,0,0), a player 4 units along gives 0.4, and the clamp keeps the shield between the
        // ends.
        var a = Vector3.Dot(bulletBoy.position - absoluteFrom, direction) / direction.sqrMagnitude;
        a = Mathf.Clamp(a, 0, 1);
        currentAlpha = Mathf.SmoothDamp(currentAlpha, a, ref currentSpeed, AccelerationTime, MaxSpeed);

        transform.position = direction * currentAlpha + absoluteFrom;
    }
    
    IEnumerator waitToDisable()
    {
        yield return TickerWait.ForSeconds(0.1f, TickerPriority.First);
        Destroy(gameObject.GetComponent<Bouncer>());
    }

    void OnButtonPress()
    {
        // The Rigidbody check makes repeat presses do nothing.
        if (GetComponent<Rigidbody>() != null) return;
        gameObject.AddComponent<Rigidbody>();
        GetComponent<Rigidbody>().AddForce(new Vector3(0, -1, 1).normalized * 100);
        RunCoroutine(waitToDisable());
    }
}
