/*
 * Turns this object about Y between 0 and -180 degrees in time with the sibling
 * LinearTranslation's Period and StartTime. It eases the turn over a short window and holds either
 * end the rest of the time.
 */
using UnityEngine;

public class RotateOnDirChange : BaseMonoBehaviour {
    LinearTranslation translation;

    public override void Init ()
    {
        translation = GetComponent<LinearTranslation>();
        if (translation != null)
		    LocalTickerAdd (TickerPriority.Cannon, Tick) ;
    }

    void Tick() {
        float timeframe = 1;
        timeframe /= translation.translation.Period;
        // `% Period*2` groups as (phase mod Period) × 2. With Period 4 the next lines give time in
        // [-2,2] and x in [-0.5,0.5], and the eased turn runs while |time| < 0.5, for 0.5 s of
        // phase around each zero crossing. Outside that window, x > 0 holds -180 and x < 0 holds
        // 0.
        float time = (GameTime.FixedTime - translation.translation.StartTime) % translation.translation.Period*2 ;
        time -= translation.translation.Period;
        time = Mathf.Abs(time) - translation.translation.Period / 2f;
        float x = time / translation.translation.Period;
        Quaternion quaternion;
        if (Mathf.Abs(x) < timeframe / 2)
        {
            float angle = x / timeframe + 0.5f;
            angle = Tween.QuadEaseInOut(angle, 0, 1, 1);
            quaternion = Quaternion.AngleAxis(angle * -180, Vector3.up);
        }
        else
        {
            quaternion = Quaternion.AngleAxis((Mathf.Sign(x) + 1) * -90, Vector3.up);
        }
        if (GetComponent<Rigidbody>() == null)
        {
            transform.localRotation = quaternion;
        }
        else
        {
            GetComponent<Rigidbody>().rotation = quaternion;
        }
    }
}
