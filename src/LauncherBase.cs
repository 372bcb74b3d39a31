/*
 * Fires pooled obstacles on a repeating cycle of Periods, offset by Delay, with subclasses
 * supplying the launch behaviour in fireObstacle. Launch aligns its schedule to the cycle, places
 * each obstacle at the launcher, and passes its scheduled time. Each obstacle is deactivated and
 * returned to the reuse queue after AliveTime. CheckpointReset sends every obstacle created so far
 * back to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class LauncherBase : BaseMonoBehaviour {
    
    public GameObject Obstacle;
    public float Delay = 0;
    
    [HideInInspector]
    public int CurrentPeriod;
    public float[] Periods = new[] {1f};
    public float AliveTime = 1.5f;
    
    [HideInInspector]
    public float LastPeriodTime;
    public Vector3 LaunchRotation = Vector3.zero;

    protected abstract void fireObstacle(GameObject obstacle, float startTime);
    
    private List<GameObject> obstacles = new List<GameObject>();
    private Queue<GameObject> obstaclesReuse = new Queue<GameObject>();

    protected override void Start()
    {
        base.Start();
        foreach (var period in Periods.Length > 0 ? Periods : new[] {0f})
        {
            // An empty cycle or any non-positive period stops the launcher from ever starting,
            // since a zero cycle would make the catch-up loop in Launch never end.
            if (period <= 0)
            {
                Debug.LogError ("LauncherBase.Periods must be greater than 0");
                return;
            }
        }
        
        RunCoroutine(Launch());
    }
    
    public override void CheckpointReset()
    {
        obstaclesReuse.Clear();
        foreach (var obstacle in obstacles)
        {
            obstaclesReuse.Enqueue(obstacle);
            obstacle.SetActive(false);
        }
        base.CheckpointReset();
    }
    
    IEnumerator Launch()
    {
        float totalPeriod = 0;
        foreach (var p in Periods)
        {
            totalPeriod += p;
        }
        
        // The schedule is pinned to Delay plus whole cycles. With Delay 1, Periods {1,2} (total 3)
        // and FixedTime 7.5, time steps -2, 1, 4, 7, 10. Subtracting one cycle leaves 7, so the
        // first launch happens at 8 and the next at 10.
        float time = Delay - totalPeriod;
        while (time <= GameTime.FixedTime) time += totalPeriod;
        
        time -= totalPeriod;
        
        while (true)
        {
            float Period = Periods[CurrentPeriod];
            
            CurrentPeriod = (CurrentPeriod + 1) % Periods.Length;
            LastPeriodTime = GameTime.FixedTime;
            
            // Once the wait ends, FixedTime is at or past the scheduled moment, so the time handed
            // to fireObstacle can be earlier than the current time, but never later.
            while (GameTime.FixedTime < time + Period)
            {
                yield return TickerWait.ForUpdate(TickerPriority.First);
            }
            time += Period;
            GameObject obstacle = getObstacle();
            obstacle.transform.parent = transform;
            obstacle.transform.position = transform.position;
            fireObstacle(obstacle, time);
        }
    }
    
    /// <summary>
    /// Reuses a deactivated obstacle when the queue has one, otherwise instantiates a new one and
    /// records it for CheckpointReset. Either way it starts a fresh lifetime countdown.
    /// </summary>
    GameObject getObstacle()
    {
        GameObject obstacle;
        if (obstaclesReuse.Count > 0)
        {
            obstacle = obstaclesReuse.Dequeue();
            obstacle.SetActive(true);
        }
        else
        {
            obstacle = (GameObject)GameObject.Instantiate(Obstacle);
            obstacles.Add(obstacle);
        }
        
        RunCoroutine(Lifetime(obstacle));
        return obstacle;
    }

    IEnumerator Lifetime(GameObject obstacle)
    {
        yield return TickerWait.ForSeconds(AliveTime, TickerPriority.First);
        
        obstacle.SetActive(false);
        obstaclesReuse.Enqueue(obstacle);
    }
}
