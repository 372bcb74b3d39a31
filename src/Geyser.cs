/*
 * Moves a geyser and an optional secondary transform between a down and an up height in a
 * repeating cycle. The cycle rises along UpCurve, holds up, falls along DownCurve and holds down.
 * Both heights come from marker transforms, offset by the object's height relative to Reference.
 * Init links the cycles to their transforms, hooks the optional Cannon trigger and registers Tick.
 * With a trigger, both stay down until it fires, and each firing restarts both cycles.
 */
using UnityEngine;

public class Geyser : BaseMonoBehaviour
{
    [System.Serializable]
    public class GeyserCycle
    {
        public float DownTime = 0.7f;
        public float TransitionUpTime = 0.5f;
        public float UpTime = 0.5f;
        public float TransitionDownTime = 0.3f;
        /// <summary>
        /// Shifts the cycle phase; StartTime stays 0 unless a trigger sets it.
        /// </summary>
        public float OffsetTime;
        [HideInInspector] public float StartTime;
        public AnimationCurve UpCurve = AnimationCurve.Linear(0, 0, 1, 1);
        public AnimationCurve DownCurve = AnimationCurve.Linear(0, 0, 1, 1);
        [HideInInspector] public Transform transform;
        [HideInInspector] public AudioSource upSound;
        /// <summary>
        /// Only y is animated; x and z keep the transform's current position.
        /// </summary>
        public Vector3 Evaluate(Vector3 up, Vector3 down)
        {
            // With no transform linked, the down position is returned unchanged.
            if (transform == null) return down;

            float totalTime = TransitionUpTime + UpTime + TransitionDownTime + DownTime;
            // Example with the defaults (cycle 2.0 s): 3.1 s elapsed gives 1.1, past the 0.5 s
            // rise and the hold up to 1.0 s, so 1/3 into the 0.3 s fall.
            float time = (GameTime.FixedTime - StartTime - OffsetTime) % totalTime;

            if (time < TransitionUpTime)
            {
                // The rise sound starts during the rise unless it is already playing; only
                // MainCycle gets a sound.
                if (upSound && !upSound.isPlaying) upSound.Play();
                float t = UpCurve.Evaluate(time / TransitionUpTime);
                Vector3 position = transform.position;
                // The height is interpolated from down to up by the curve value.
                position.y = down.y + (up.y - down.y) * t;
                return position;
            }
            else if (time < TransitionUpTime + UpTime)
            {
                return new Vector3(transform.position.x, up.y, transform.position.z);
            }
            else if (time < TransitionUpTime + UpTime + TransitionDownTime)
            {
                float t = DownCurve.Evaluate((time - (TransitionUpTime + UpTime)) / TransitionDownTime);
                Vector3 position = transform.position;
                position.y = up.y + (down.y - up.y) * t;
                return position;
            }
            else
            {
                return new Vector3(transform.position.x, down.y, transform.position.z);
            }
        }
    }

    public GeyserCycle MainCycle;

    public Transform Secondary;
    public GeyserCycle SecondaryCycle;

    public Transform Up;
    public Transform Down;

    public Transform Reference;

    public Cannon Trigger;

    private bool triggered;
    private float startTime;

    AudioSource upSound;
    public override void Init()
    {
        MainCycle.transform = transform;
        SecondaryCycle.transform = Secondary;

        // Entering the trigger cannon starts the cycles.
        if (Trigger != null) Trigger.OnEnter += OnTriggerEnter;

        base.Init();

        // Tick runs each update at BeforeCannon priority.
        LocalTickerAdd(TickerPriority.BeforeCannon, Tick);

        // The second AudioSource serves as the rise sound; with one or none there is no sound.
        upSound = this.GetComponents<AudioSource>().Length > 1 ? this.GetComponents<AudioSource>()[1] : null;
        MainCycle.upSound = upSound;
    }

    void OnTriggerEnter()
    {
        triggered = true;
        // Both cycles restart at the start of their rise.
        startTime = GameTime.FixedTime;
        MainCycle.StartTime = startTime;
        SecondaryCycle.StartTime = startTime;
    }

    void Tick()
    {
        Vector3 down = transform.position;
        Vector3 up = transform.position;

        // Example: Down marker y 2, object y 10, Reference y 8 give a down height of 4.
        down.y = Down.position.y + (transform.position.y - Reference.position.y);
        up.y = Up.position.y + (transform.position.y - Reference.position.y);

        if (Trigger != null && !triggered)
        {
            // Before the trigger fires, both transforms are held at the down height.
            transform.position = down;
            if (Secondary != null) Secondary.position = new Vector3(Secondary.position.x, down.y, Secondary.position.z);
        }
        else
        {
            transform.position = MainCycle.Evaluate(up, down);
            // The secondary shares the heights but uses its own timings.
            if (Secondary != null) Secondary.position = SecondaryCycle.Evaluate(up, down);
        }
    }
}
