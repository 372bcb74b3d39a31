/*
 * A track piece with Start and End anchors, tags and optional alternative ends, which RunnerScene
 * places end to end. Instances lists the sequence positions it currently fills, and
 * EnterAsInstance resets its cannons, falls and random elements each time it is placed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RunnerSection : MonoBehaviour
{
	public Transform Start;
	public Transform End;
	public string[] Tags;
    public Transform[] PossibleEnds;
    
    [HideInInspector]
    public RunnerScene Scene;
    [HideInInspector]
    public Zone Zone;

    /// <summary>
    /// Sequence indices this object currently fills; RunnerScene reuses only sections with none,
    /// and clears the list on reset or removal.
    /// </summary>
    public List<int> Instances = new List<int>();
    private RunnerScene.SectionInstance lastInstance;

    public float EndTimeOffset;     // enemygate timing
    public float EndTimeDirOffset;  // cannoncontrol timing (uses rotation direction)

    private RunnerEndCannon endCannon;
	/// <summary>
	/// Searches direct children for a RunnerEndCannon on first use; if none is found, hasEndCannon
	/// turns false and every later call returns null without searching.
	/// </summary>
	public RunnerEndCannon EndCannon {
		get {
			if (hasEndCannon) {
                for (int i = 0; endCannon == null && i < transform.childCount; i++) {
                    endCannon = transform.GetChild(i).GetComponent<RunnerEndCannon>();
                }
                if (endCannon == null) {
					hasEndCannon = false;
				}
                return endCannon;
            } else {
                return null;
            }
		}
	}

    public event Action OnReset;

    // If we can reuse the same section for a clone
    public bool CanCopyUsed = true;

    /// <summary>
    /// Cleared on clones by RunnerScene.CloneSection.
    /// </summary>
    [HideInInspector]
    public bool Reference = true;
    private bool hasEndCannon = true;

    /// <summary>
    /// Marks the Start cannon as a section start and caches the end cannon and Zone.
    /// </summary>
    void Awake() {
		if (Start != null) {
			Cannon cannon = Start.GetComponent<Cannon>();
			if (cannon) {
				cannon.IsRunnerSectionStart = true;
			}
		}
        // cache endCannon pointer, needed for startNoEndCannon scenario
        endCannon = EndCannon;
        
        Zone = GetComponent<Zone>();
    }
    
    /// <summary>
    /// The per-placement reset runs only when the instance differs from the last one; randomized
    /// ends and RandomShow children are reset on every call from the instance's random source.
    /// </summary>
    public void EnterAsInstance(RunnerScene.SectionInstance instance) {
        if (instance != lastInstance) {
            var cannons = GetComponentsInChildren<Cannon>(true);
            foreach (var cannon in cannons) {
                // random movement doesn't offset timing
                if (cannon.GetComponent<CannonControl>() == null) {
                    cannon.StartTimeOffset = instance.StartTimeOffset;
                }

                if (cannon.SafeStartReplacement != null) {
                    cannon.SafeStartReplacement.ActualTransform.gameObject.SetActive(false);
                }

                var parent = cannon.gameObject.transform.parent;
                if (parent) {
                    var cannonFall = parent.GetComponent<CannonFall>();
                    if (cannonFall != null) {
                        cannonFall.CheckpointReset();
                    }
                }
            }
            if (OnReset != null) {
                OnReset();
            }
            lastInstance = instance;
        }
        
        // reset randomized elements
        if (PossibleEnds.Length > 0) {
            var randomizedSection = gameObject.GetComponent<RandomizedSection>();
            if (randomizedSection != null) {
                // EndIndex selects the same end that RunnerScene wrote into End.
                randomizedSection.EnterAsInstance(instance.EndIndex, instance.Random);
            }
        }
        
        var randomShows = gameObject.GetComponentsInChildren<RandomShow>();
        foreach (var r in randomShows) {
            r.EnterAsInstance(instance.Random);
        }
    }
}
