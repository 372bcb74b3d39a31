/*
 * Schedules per-frame work in 11 priority levels: plain actions registered with Add, and
 * cooperative IEnumerator coroutines that yield TickerWait values, with child TickerBases nested
 * under this one. UpdateAll first runs PrepareUpdate to drop stopped coroutines and bucket the
 * ready ones by their wait's Priority. It then calls UpdatePriority for levels 0 to 10, each level
 * running coroutines, then children, then actions, and finally EndUpdate records the fixed frame
 * just handled. That record limits actions and plain frame waits to once per fixed frame when
 * UpdateAll runs more than once within it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[ExecuteInEditMode]
public class TickerBase : MonoBehaviour
{
    class Tick
    {
        public int Priority;

        public Action Action;
    }

    public Ticker Ticker
    {
        get
        {
            return GetComponent<Ticker>();
        }
    }

    /// <summary>
    /// One action list per priority, created in Awake; Add ignores priorities of 11 or more.
    /// </summary>
    List<Tick>[] ticks = new List<Tick>[11];
    List<TickerBase> tickers = new List<TickerBase>();

    List<IEnumerator> coroutines = new List<IEnumerator>();
    List<IEnumerator> coroutinesToStop = new List<IEnumerator>();

    List<IEnumerator>[] coroutinesByPriority = new List<IEnumerator>[11];
    /// <summary>
    /// Fixed frame count at the last EndUpdate, used to tell whether a new fixed frame has started.
    /// </summary>
    int lastFrame = 0;

    void Awake()
    {
        for (var i = 0; i < 11; i++)
        {
            ticks[i] = new List<Tick>();
        }
    }

    public void UpdatePriority(int priority)
    {
        var cs = coroutinesByPriority[priority];
        if (cs != null)
        {
            for (var i = 0; i < cs.Count; i++)
            {
                Ticker.TicksCount++;

                MoveNext(cs[i]);
            }
        }

        // Children run at this level before this ticker's own actions, so the levels interleave
        // across the whole tree.
        for (var i = 0; i < tickers.Count; i++)
        {
            tickers[i].UpdatePriority(priority);
        }

        // This is false on a second UpdateAll in the same fixed frame, such as the call from
        // Update, so actions run once per fixed step.
        if (global::GlobalTicker.FixedFrameCount > lastFrame)
        {
            var ts = ticks[priority];
            for (var i = 0; i < ts.Count; i++)
            {
                Ticker.TicksCount++;

                ts[i].Action();
            }
        }
    }

    public void PrepareUpdate()
    {
        for (var i = 0; i < coroutinesToStop.Count; i++)
        {
            coroutines.Remove(coroutinesToStop[i]);
        }
        coroutinesToStop.Clear();

        for (var i = 0; i < coroutinesByPriority.Length; i++)
            if (coroutinesByPriority[i] != null)
                coroutinesByPriority[i].Clear();

        for (var i = 0; i < coroutines.Count; i++)
        {
            var c = coroutines[i];
            // A coroutine whose current value is not a TickerWait, such as one that yielded null,
            // is queued to stop, and its removal happens on the next PrepareUpdate.
            var wait = c.Current as TickerWait;

            if (wait == null)
            {
                Stop(c);
            }

            if (wait != null && WaitOver(wait))
            {
                // Buckets are created on first use and emptied above on each update.
                if (coroutinesByPriority[wait.Priority] == null)
                    coroutinesByPriority[wait.Priority] = new List<IEnumerator>();

                coroutinesByPriority[wait.Priority].Add(c);
            }
        }

        for (int i = 0; i < tickers.Count; i++)
        {
            tickers[i].PrepareUpdate();
        }
    }

    public void EndUpdate()
    {
        // Recorded after all levels have run, so actions and frame waits stay closed for the rest
        // of this fixed frame.
        lastFrame = GlobalTicker.FixedFrameCount;
        for (var i = 0; i < tickers.Count; i++)
        {
            tickers[i].EndUpdate();
        }
    }

    public void UpdateAll()
    {
        Ticker.TicksCount = 0;

        PrepareUpdate();

        int count = 11;
        for (int i = 0; i < count; i++)
        {
            UpdatePriority(i);
        }

        EndUpdate();
    }

    public void Add(TickerBase ticker)
    {
        if (!tickers.Contains(ticker))
            tickers.Add(ticker);
    }

    public void Remove(TickerBase ticker)
    {
        tickers.Remove(ticker);
    }

    public void Add(TickerPriority priority, Action action)
    {
        if ((int)priority < ticks.Length && ticks[(int)priority] != null)
            ticks[(int)priority].Add(new Tick() { Action = action, Priority = (int)priority });

        // In edit mode the action also runs once at registration.
        if (!Application.isPlaying) action();
    }

    public void Remove(Action action)
    {
        if (ticks == null)
            return;
        for (var i = 0; i < ticks.Length; i++)
        {
            var t = ticks[i];
            if (t == null)
                continue;
            for (var j = 0; j < t.Count; j++)
            {
                var tt = t[j];
                if (tt.Action == action)
                {
                    // Only the first matching entry in each priority list is removed.
                    t.Remove(tt);
                    break;
                }
            }
        }
    }

    public IEnumerator Run(IEnumerator coroutine)
    {
        if (!coroutines.Contains(coroutine))
            coroutines.Add(coroutine);
        // Advances the coroutine at once to its first yield, so its first wait is known before the
        // next PrepareUpdate.
        MoveNext(coroutine);
        return coroutine;
    }

    public void Stop(IEnumerator coroutine)
    {
        if (coroutine == null)
            return;
        // Stopping is deferred: the coroutine leaves coroutines at the next PrepareUpdate, and
        // MoveNext ignores it until then. Any coroutine it is waiting on is stopped as well.
        if (!coroutinesToStop.Contains(coroutine))
            coroutinesToStop.Add(coroutine);
        var tcw = coroutine.Current as TickerWait;
        if (tcw != null && tcw.coroutine != null)
        {
            Stop(tcw.coroutine);
        }
    }

    bool WaitOver(TickerWait wait)
    {
        if (wait == null) return true;
        // Checks run in order: a positive Time, then RenderFrame, then a waited-on coroutine, then
        // a new fixed frame. UntilTime(0) therefore falls through and acts like ForUpdate.
        if (wait.Time > 0)
            return wait.Time <= GameTime.FixedTime;
        if (wait.RenderFrame > 0)
            return wait.RenderFrame <= Time.renderedFrameCount;
        // A waited-on coroutine counts as done once it has left the coroutines list.
        if (wait.coroutine != null) return !coroutines.Contains(wait.coroutine);
        return GlobalTicker.FixedFrameCount > lastFrame;
    }

    void MoveNext(IEnumerator coroutine)
    {
        if (coroutinesToStop.Contains(coroutine))
            return;
        var wait = coroutine.Current as TickerWait;
        if (!WaitOver(wait))
            return;

        if (coroutine.MoveNext())
        {
            wait = coroutine.Current as TickerWait;

            // A yielded ForCoroutine wait starts the child coroutine here and advances it once.
            if (wait != null && wait.coroutine != null)
                Run(wait.coroutine);
        }
        else
        {
            // A finished coroutine is queued for removal.
            if (!coroutinesToStop.Contains(coroutine))
                coroutinesToStop.Add(coroutine);
        }

    }
}

public class TickerWait
{
    public float Time;
    public int Priority;
    public IEnumerator coroutine;
    public int RenderFrame;

    public static TickerWait ForSeconds(float seconds, TickerPriority priority = TickerPriority.First)
    {
        // The stored Time is absolute: the current fixed time plus seconds.
        return new TickerWait() { Time = GameTime.FixedTime + seconds, Priority = (int)priority };
    }

    public static TickerWait UntilTime(float time, TickerPriority priority = TickerPriority.First)
    {
        return new TickerWait() { Time = time, Priority = (int)priority };
    }

    static TickerWait[] priorities = new TickerWait[11];

    public static TickerWait ForUpdate(TickerPriority priority = TickerPriority.First)
    {
        // Keeps one shared instance per priority, so changing its fields would affect every
        // coroutine that yields it.
        if (priorities[(int)priority] == null)
        {
            priorities[(int)priority] = new TickerWait() { Priority = (int)priority };
        }
        return priorities[(int)priority];
    }

    public static TickerWait ForRenderUpdate()
    {
        // Waits until the rendered frame counter passes its current value.
        return new TickerWait() { RenderFrame = UnityEngine.Time.renderedFrameCount + 1 };
    }

    public static TickerWait ForCoroutine(IEnumerator coroutine)
    {
        return new TickerWait() { coroutine = coroutine };
    }

    public static TickerWait ForAnimation(Component o)
    {
        var animation = o.GetComponentInChildren<Animation>();
        return ForCoroutine(WaitForAnimationCoroutine(o, animation));
    }

    static IEnumerator WaitForAnimationCoroutine(Component o, Animation animation)
    {
        // When no Animation is found, the coroutine ends on its first step, so the wait finishes
        // right away.
        if (animation != null)
        {
            while (animation.isPlaying)
                yield return ForUpdate();
        }
    }
}
