/*
 * Circle-based mover whose Angle comes from the serialized _Angle instead of the base 360 degrees;
 * its Tick adds no motion of its own.
 */
using UnityEngine;

public class ArcTranslation : CircleBasedTranslation
{
    public float _Angle = 180;
    public override float Angle
    {
        get
        {
            return _Angle;
        }
    }
    public override void Tick()
    {
    }
    /// <summary>
    /// Eases alpha in [0,1]: quadratic below 0.15, linear in the middle, mirrored past 0.5. With
    /// 0.15, B≈3.92, A≈1.18 and C≈-0.088, so both pieces give ≈0.088 with equal slope at 0.15, and
    /// the line reaches 0.5 at alpha 0.5.
    /// </summary>
    float QuadraticOffsetAtAlpha(float alpha)
    {
        bool isSecondPart = false;
        if (alpha> 0.5f) {
            isSecondPart = true;
            alpha = 1 - alpha;
        }
        float alpha0 = 0.15f;
        float B = 1/(2*(alpha0-alpha0*alpha0));
        float A = 2*alpha0 * B;
        float C = (1 -A )/2f;
        float x = A * alpha+C;
        if (alpha< alpha0) {
            x = B * alpha * alpha;
        }
        if (isSecondPart) {
            return 1-x;
        }
        return x;
    }

    void Update()
    {
    }




}
