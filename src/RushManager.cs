/*
 * Keeps the set of registered Rush objects and forwards each collection to OnRushGrabbed
 * subscribers. The collected count is recomputed on each read by scanning for Grabbed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RushManager : SingletonMonoBehaviour<RushManager>
{
    private HashSet<Rush> allRushes = new HashSet<Rush>();

    public int CollectedRushes { get { return allRushes.Count(r => r.Grabbed); } }

    public int TotalRushes { get { return allRushes.Count; } }

    private void UpdateGui()
    {
    }

    public event Action<Rush> OnRushGrabbed;

    public void RushCollected(Rush rush)
    {
        UpdateGui();
        if (OnRushGrabbed != null)
            OnRushGrabbed(rush);
    }

    public void RegisterRush(Rush rush)
    {
        // Being a set, registering the same instance twice counts it once.
        allRushes.Add(rush);
    }
}
