/*
 * Fades a title through the alpha of its material's _TintColor. Start hides it, and the title only
 * plays when the run began at the actual start cannon. It waits WaitToShow, fades in over
 * FadeDuration, holds for ShowTime, then fades out in half the time. If CannonTrigger fires, the
 * sequence is cancelled and the title fades out from its current alpha in 0.1 s.
 */
using UnityEngine;
using System.Collections;

public class LevelTitle : BaseMonoBehaviour
{
    public float WaitToShow;
    public float ShowTime = 2;
    public float FadeDuration = 1.2f;
    public Cannon CannonTrigger;

    bool played = false;

    protected override void Start()
    {
        base.Start();

        if (GetComponent<Renderer>() != null && GetComponent<Renderer>().material != null)
        {
            var c = GetComponent<Renderer>().material.GetColor("_TintColor");
            c.a = 0;
            GetComponent<Renderer>().material.SetColor("_TintColor", c);
        }
        if (BulletBoy.StartCannon == BulletBoy.ActualStartCannon)
        {
            PlayFade();

            if (CannonTrigger != null)
            {
                CannonTrigger.Fired += (s, e) =>
                {
                    PlayFadeOut();
                };
            }
        }
    }
    
    /// <summary>
    /// The played flag makes the sequence run at most once per instance.
    /// </summary>
    public void PlayFade()
    {
        if (!played)
        {
            RunCoroutine(Fade());
            played = true;
        }
    }
    void PlayFadeOut()
    {
        StopCoroutines();
        var c = GetComponent<Renderer>().material.GetColor("_TintColor");
        RunCoroutine(Util.Fade (GetComponent<Renderer>().material, 0.1f, c.a, 0, "_TintColor"));
    }
    
    IEnumerator Fade()
    {
        yield return TickerWait.ForSeconds(WaitToShow, TickerPriority.First);
        yield return TickerWait.ForCoroutine(Util.FadeIn (GetComponent<Renderer>().material, FadeDuration, "_TintColor"));
        yield return TickerWait.ForSeconds(ShowTime, TickerPriority.First);
        // With the default FadeDuration of 1.2 the fade-out takes 0.6 s.
        yield return TickerWait.ForCoroutine(Util.FadeOut (GetComponent<Renderer>().material, FadeDuration / 2, "_TintColor"));
    }
}
