/*
 * Moves Count copies of Obstacle along a Bezier path on a shared loop. Reset gathers or clones the
 * copies as sibling objects and gives each a start offset. Tick, registered at Cannon priority,
 * sets every copy's rigidbody position and rotation from GameTime.FixedTime. Each copy sits at its
 * own phase of a cycle whose length, totalPeriod, sums one Period per copy, so the copies stay
 * spaced along the path. Every copy, the original included, needs a Rigidbody.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PathTranslation : BaseMonoBehaviour
{
    public CameraPathBezier Path;
    public float[] Periods = new float[] { 4 };
    public GameObject Obstacle;
    GameObject[] obstacles;
    Rigidbody[] rigidbodies ;
    public int Count = 1;
    public float StartTime;
    public bool Backwards;
    public bool RandomDirection;
    float totalPeriod;
    public float[] StartTimes;
    float[] startTimes;

    protected override void Awake()
    {
        base.Awake();
        if (Application.isPlaying)
        {
            Path.storedArcLengthArraySize = 50;
        }
    }

    protected override void Start()
    {
        base.Start();
        if (RandomDirection)
        {
            // Decided once at start, so all copies share one direction.
            Backwards = Random.value > 0.5f;
        }
    }

    public void Reset()
    {
        if (this.Obstacle == null || Count <= 0)
            return;
        obstacles = new GameObject[Count];
        rigidbodies = new Rigidbody[Count];
        obstacles[0] = this.Obstacle;
        rigidbodies[0] = obstacles[0].GetComponent<Rigidbody>();

        int i = 1;
        // Keeps going past Count so that leftover Generated copies from a larger earlier Count are
        // destroyed, and stops at the first name not found.
        while (true)
        {
            var name = "Generated" + this.Obstacle.name + i;
            var next = GameObjectExtension.FindChild(this.Obstacle.transform.parent, name);

            if (i < obstacles.Length)
            {
                obstacles[i] = next != null ? next.gameObject : GameObject.Instantiate(this.Obstacle);
                obstacles[i].name = name;
                obstacles[i].transform.parent = this.Obstacle.transform.parent;
                rigidbodies[i] = obstacles[i].GetComponent<Rigidbody>();
            }
            else
            {
                if (next != null)
                    DestroyImmediate(next.gameObject);
                else
                    break;
            }

            i++;
        }

        totalPeriod = 0;
        startTimes = new float[Count];
        // Offsets accumulate the periods of earlier copies: Count 3 with Periods {4,2} gives
        // startTimes 0, 4 and 6, plus any StartTimes entry, and a totalPeriod of 10.
        for (int j = 0; j < startTimes.Length; j++)
        {
            startTimes[j] = totalPeriod;
            if (StartTimes.Length > j)
                startTimes[j] += StartTimes[j];
            totalPeriod += Periods[j % Periods.Length];
        }

    }

    public override void Init()
    {
        base.Init();
        LocalTickerAdd(TickerPriority.Cannon, Tick);
        Reset();
    }

    public void Tick()
    {
        // Builds the copies on demand if Tick runs before any Reset has.
        if (obstacles == null) Reset();
        for (var i = 0; i < obstacles.Length; i++)
        {
            rigidbodies[i].position =  GetPositionAt(GameTime.FixedTime, i);
            rigidbodies[i].rotation = GetRotationAt(GameTime.FixedTime, i);
        }
    }

    public float GetT(float t)
    {

        // Remaps a loop phase through the current curve's _curve. With 4 curves, a normalised time
        // of 0.6 lands in curve 2 at local time 0.4 and returns Evaluate(0.4)/4 + 0.5.
        if (Path.numberOfControlPoints == 0)
            return t;
        float time = Path.GetNormalisedT(t);

        int curveCount = Path.numberOfCurves;
        float step = 1.0f / curveCount;
        int currentCurve = Mathf.FloorToInt (time / step);

        float currentTime = Mathf.Clamp01((time - currentCurve * step) * curveCount);

        if (Path.controlPoints[currentCurve]._curve != null)
        {
            return Path.controlPoints[currentCurve]._curve.Evaluate(currentTime) / curveCount + currentCurve * step;
        }

        return t;
    }

    public Vector3 GetPositionAt(float time, int index)
    {
        // Gives a phase in [0,1) for nonnegative times: time 3 for copy 1 in the example above
        // gives (3+4)/10 = 0.7, or 0.3 when Backwards is set.
        float t = (time + startTimes[index] + StartTime) / totalPeriod % 1;

        if (Backwards)
        {
            t = 1 - t;
        }

        return Path.GetPathPosition(GetT(t));
    }

    public Quaternion GetRotationAt(float time, int index)
    {
        // Uses the raw phase, with neither the Backwards flip nor GetT.
        return Path.GetPathRotation((time + startTimes[index] + StartTime) / totalPeriod % 1);
    }

}
