using UnityEngine;

public class GlobalTicker : AutoDestroySingleton<GlobalTicker>
{
    /// <summary>
    /// Counts fixed steps since load; it is static, so it is not reset by replacing the ticker
    /// object. It moves on at the first read in each fixed step, so every Ticker sees the new step
    /// whatever order the FixedUpdates run in.
    /// </summary>
    public static int FixedFrameCount
    {
        get
        {
            if (Time.fixedTime != countedFixedTime)
            {
                countedFixedTime = Time.fixedTime;
                fixedFrameCount++;
            }
            return fixedFrameCount;
        }
    }
    static int fixedFrameCount;
    static float countedFixedTime;

    public static TickerBase Ticker
    {
        // Expects a TickerBase on the same object as the singleton.
        get { return SingletonMonoBehaviour<GlobalTicker>.Instance.GetComponent<TickerBase>(); }
    }

    protected override void Awake()
    {
        // This call to base.Awake() tags the object with AutoDestroySingleton.  
        // Without this call... the object will not be auto destroyed.
        base.Awake();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
