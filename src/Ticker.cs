/*
 * Drives one scene's update loop. In play mode it sets the render and fixed rates, then runs its
 * TickerBase's UpdateAll from both FixedUpdate and Update. InitBehaviours initialises behaviours
 * queued with AddSceneBehaviour in initPriority order and keeps them in SceneBehaviours, which the
 * checkpoint, revive and level-start broadcasts walk. GetTickerFor lets an object find the nearest
 * TickerBase above it. When EnableLateFixedUpdate is set, a trigger-collider setup raises
 * LateFixedUpdate once after each FixedUpdate.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[ExecuteInEditMode]
public class Ticker : BaseMonoBehaviour
{

    TickerBase ticker;
    public static int TicksCount = 0;
    public float LogicFrameRate = 50;
    public float RenderFrameRate = 50;
    public event Action LateFixedUpdate;
    bool fixedUpdate = false;
    public bool EnableLateFixedUpdate = false;

    public static TickerBase GetTickerFor(GameObject o)
    {
        // Starts at the parent, so a TickerBase on o itself is skipped; when none is found above,
        // the global ticker is used.
        var parent = o.transform.parent;
        while (parent != null)
        {
            var t = parent.GetComponent<TickerBase>();
            if (t != null)
                return t;
            parent = parent.parent;
        }
        return SingletonMonoBehaviour<GlobalTicker>.Instance.GlobalTicker;
    }


    [HideInInspector]
    [System.NonSerialized]
    public List<BaseMonoBehaviour> SceneBehaviours = new List<BaseMonoBehaviour>();

    List<BaseMonoBehaviour> newSceneBehaviours = new List<BaseMonoBehaviour>();

    public void AddSceneBehaviour(BaseMonoBehaviour sb)
    {
        newSceneBehaviours.Add(sb);
    }


    protected override void Awake()
    {
        if (Application.isPlaying)
        {
            Application.targetFrameRate = (int)RenderFrameRate;
            // A LogicFrameRate of 50 gives a 0.02 s fixed step, which is also recorded in
            // GameTime.originalFixedDelta.
            Time.fixedDeltaTime = 1 / LogicFrameRate;
            GameTime.originalFixedDelta = 1 / LogicFrameRate;
            if (!Performance.IsSlowDevice && Application.isPlaying)
            {
                QualitySettings.antiAliasing = 4;
            }
            else
            {
                QualitySettings.antiAliasing = 0;
            }
        }

        // Reuses an existing TickerBase or adds one, so ticker is non-null from Awake on.
        ticker = GetComponent<TickerBase>();
        if (ticker == null)
        {
            ticker = gameObject.AddComponent<TickerBase>();
        }
    }

    bool initialized = false;
    static Comparison<BaseMonoBehaviour> byInitPriority = (a, b) => a.initPriority.CompareTo(b.initPriority);

    public void InitBehaviours(bool force = false)
    {
        if (initialized && !force) return;
        // Loops because Init calls can queue more behaviours. Each batch is copied and sorted, and
        // the queue is cleared before any Init runs, so new entries land in the next pass.
        while (newSceneBehaviours.Count > 0)
        {
            var l = new List<BaseMonoBehaviour>(newSceneBehaviours);
            l.Sort(byInitPriority);
            newSceneBehaviours.Clear();
            foreach (var sb in l)
            {
                try
                {
                    if (sb)
                    {
                        sb.Init();
                    }
                }
                catch (Exception e)
                {
                    // The exception is logged and the loop moves on, so one failing Init does not
                    // stop the rest; the behaviour is still added to SceneBehaviours.
                    Debug.LogError("Unhandled exception: " + e);
                }
            }

            SceneBehaviours.AddRange(l);
            // List.Sort is not stable, so behaviours with equal initPriority have no fixed order.
            SceneBehaviours.Sort(byInitPriority);
        }
        initialized = true;
    }

    public void DoCheckpointReset()
    {
        foreach (var sb in SceneBehaviours)
        {
            try
            {
                // Skips behaviours whose LastResetFrame already equals the current fixed frame
                // count.
                if (sb && sb.LastResetFrame != global::GlobalTicker.FixedFrameCount)
                    sb.CheckpointReset();
            }
            catch (Exception e)
            {
                Debug.LogError("Unhandled exception: " + e);
            }
        }
    }

    public void DoReviveReset()
    {
        foreach (var sb in SceneBehaviours)
        {
            try
            {
                if (sb)
                    sb.ReviveReset();
            }
            catch (Exception e)
            {
                Debug.LogError("Unhandled exception: " + e);
            }
        }
    }

    public void DoLevelFirstStart()
    {
        foreach (var sb in SceneBehaviours)
        {
            try
            {
                if (sb)
                    sb.LevelFirstStart();
            }
            catch (Exception e)
            {
                Debug.LogError("Unhandled exception: " + e);
            }
        }
    }

    protected override void Start()
    {
        base.Start();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        //add late fixed hack script only on game mode
        if (Application.isPlaying && EnableLateFixedUpdate)
        {
            // A trigger box here plus a kinematic rigidbody box child at the same position overlap
            // on every physics step, so OnTriggerStay is raised after each FixedUpdate's physics
            // pass.
            gameObject.AddComponent<BoxCollider>();
            GetComponent<Collider>().isTrigger = true;

            var r = new GameObject();
            r.AddComponent<BoxCollider>();
            r.AddComponent<Rigidbody>();
            r.GetComponent<Rigidbody>().isKinematic = true;
            r.transform.parent = transform;
            r.transform.position = transform.position;
            r.name = "LateFixedUpdateHack";
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        var ticker = GetComponent<TickerBase>();
        // This runs only in play mode and removes the TickerBase that Awake may have added next to
        // this component.
        if (ticker && Application.isPlaying)
        {
            Destroy(ticker);
        }
    }

    void FixedUpdate()
    {
        if (initialized && newSceneBehaviours.Count > 0)
        {
            // Behaviours registered after the first InitBehaviours are initialised at the start of
            // the next fixed step.
            InitBehaviours(true);
        }
        ticker.UpdateAll();
        fixedUpdate = true;
    }

    void Update()
    {
        // Running UpdateAll here too lets render-frame and time waits advance between fixed steps.
        // TickerBase runs per-priority actions only when the fixed frame count has advanced.
        ticker.UpdateAll();
    }

    void OnTriggerStay()
    {
        // Other colliders overlapping this trigger also raise OnTriggerStay, so the flag limits
        // LateFixedUpdate to once per FixedUpdate.
        if (!fixedUpdate) return;
        if (!EnableLateFixedUpdate) return;
        fixedUpdate = false;

        if (LateFixedUpdate != null)
            LateFixedUpdate();
    }

    public void Add(TickerBase ticker)
    {
        this.ticker.Add(ticker);
    }

    public void Remove(TickerBase ticker)
    {
        this.ticker.Remove(ticker);
    }

    public void Add(TickerPriority priority, Action action)
    {
        ticker.Add(priority, action);
    }

    public void Remove(Action action)
    {
        ticker.Remove(action);
    }


}
