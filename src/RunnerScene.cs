/*
 * Builds the track of a runner level from section objects found under a scene root. LoadPartTwo
 * collects and pools those sections, cloning any that may not be shared, and Reset lays them end
 * to end, either as a fixed random level or as an endless stream. Each pick becomes a
 * SectionInstance whose Position puts the section's Start at the previous End, with lastEnd and
 * startTimeOffset carried from pick to pick. In endless mode UpdateEndlessSections drops sections
 * behind the player and appends new ones ahead. Load, LoadPartTwo and Reset are meant to run in
 * that order, and the file also holds a splash-screen behaviour that opens the first level or the
 * level menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Serializable so a scene can be set up as a field or built from YAML through the second
/// constructor.
/// </summary>
[Serializable]
public class RunnerScene
{
    public string Name;
	public GameObject Root;
	/// <summary>
	/// Filled by LoadPartTwo from a child of Root named "Sections" when not assigned; its
	/// RunnerSection children are the source of every pooled section.
	/// </summary>
	[HideInInspector] public GameObject Sections;
	/// <summary>
	/// Taken from a Root child named "Path"; when null, ResetLevel builds no camera path.
	/// </summary>
	[HideInInspector] public CameraPathBezier Path;
    public string BackgroundOption;
    public bool EndlessMode;
    
    /// <summary>
    /// Consecutive stretches of the level; when empty after loading, a single subscene including
    /// the tag "All" is used.
    /// </summary>
    public RunnerSubscene[] Subscenes;
	private Camera mainCamera;
    /// <summary>
    /// Every section object that can be placed, originals and clones alike; the same name may
    /// appear more than once.
    /// </summary>
    private List<RunnerSection> sectionPool = new List<RunnerSection>();
    /// <summary>
    /// Maps a name to its original section, filled once on first load; clones are always made from
    /// these entries.
    /// </summary>
    private Dictionary<string, RunnerSection> sectionReference = new Dictionary<string, RunnerSection>();
	/// <summary>
	/// World point where the next placed section's Start goes; each pick adds its End minus Start.
	/// </summary>
	private Vector3 lastEnd = Vector3.zero;
    /// <summary>
    /// Cannon timing carried from section to section and handed to each instance.
    /// </summary>
    private float startTimeOffset;
    
    /// <summary>
    /// Endless mode only: the subscene being filled and the x distance still to cover before moving
    /// to the next one.
    /// </summary>
    private int currentSubscene;
    private float currentSubsceneDistance;

    private System.Random random;
    private Runner runner;
    
    /// <summary>
    /// One placement of a section in the sequence. Position is where the section object is moved on
    /// Enter; in endless mode Index keeps counting up after earlier entries are removed.
    /// </summary>
    [Serializable]
    public class SectionInstance
    {
        public Vector3 Position;
        public RunnerSection Section;
        public float StartX;
        public float EndX;
        public float StartTimeOffset;
        public int EndIndex;
        public System.Random Random;
        public int Index;
    }
    
    public RunnerScene() {
    }

    /// <summary>
    /// Reads name, endlessMode and one RunnerSubscene per entry under subscenes.
    /// </summary>
    public RunnerScene(YamlObject yaml) {
        Name = yaml.get("name").s();
        EndlessMode = yaml.get("endlessMode").b();
        Subscenes = new RunnerSubscene[yaml.get("subscenes").Count];
        var i = 0;
        foreach (var s in yaml.get("subscenes")) {
            Subscenes[i] = new RunnerSubscene(s);
            i++;
        }
    }


	/// <summary>
	/// Sections in track order, rebuilt by each Reset; null until Reset has run.
	/// </summary>
	public List<SectionInstance> SectionSequence {
		get;
		private set;
    }

	/// <summary>
	/// The same list object as SectionSequence, not a filtered copy.
	/// </summary>
	public List<SectionInstance> VisibleSections {
		get {
			return this.SectionSequence;
		}
	}

	/// <summary>
	/// Needs at least one of Name, Root or Sections. When only a name is given and no object of
	/// that name exists, the Unity scene of that name is loaded additively, and LoadPartTwo looks
	/// the root up again afterwards.
	/// </summary>
	public void Load() {
		if (string.IsNullOrEmpty(this.Name) && this.Root == null && this.Sections == null)
		{
			Debug.LogError("RunnerScene should have either Name or Root or Sections set");
			return;
		}
		if (this.Root == null)
		{
			this.Root = GameObject.Find(this.Name);
		}
		if (!string.IsNullOrEmpty(this.Name) && this.Root == null && this.Sections == null)
		{
			Application.LoadLevelAdditive(this.Name);
		}
	}
	
	/// <summary>
	/// Resolves Root, Sections and Path, parks every section off screen and fills the pool.
	/// Copyable sections and clones go in directly; a reference section with CanCopyUsed false is
	/// represented by a clone, so the pool never holds that original.
	/// </summary>
	public void LoadPartTwo(Runner runner) {
		this.runner = runner;
		if (!string.IsNullOrEmpty(this.Name) && this.Root == null && this.Sections == null)
		{
			// this is needed if scene is started as a map (not loaded from elsewhere)
			this.Root = GameObject.Find(this.Name);
			if (this.Root == null)
			{
				Debug.LogError("Can't find Root object with the name of scene in " + this.Name);
				return;
			}
		}
		
		// enable all children at it loads in a strange way
		if (this.Root != null)
		{
			for (int i = 0; i < this.Root.transform.childCount; i++)
			{
				this.Root.transform.GetChild(i).gameObject.SetActive(true);
			}
		}

		if (Root != null) {
			for (int i = 0; i < this.Root.transform.childCount; i++)
			{
				Transform childTransform = this.Root.transform.GetChild(i);
				if (this.Sections == null && childTransform.name == "Sections")
				{
					this.Sections = childTransform.gameObject;
				}
				if (this.Path == null && childTransform.name == "Path")
				{
					this.Path = childTransform.gameObject.GetComponent<CameraPathBezier>();
				}
				// Only the child named "Option" plus BackgroundOption stays active: with
				// BackgroundOption "B", OptionB is shown and OptionA hidden. With no
				// BackgroundOption these children are left as they are.
				if (childTransform.name.StartsWith("Option") && !string.IsNullOrEmpty(this.BackgroundOption))
				{
					childTransform.gameObject.SetActive(false);
					childTransform.gameObject.SetActive(childTransform.name == "Option" + this.BackgroundOption);
				}
			}
		}
		
		
		if (this.Sections == null) {
			Debug.LogError("No Sections found in " + (Name ?? Root.name));
			return;
		}
		
		for (int i = 0; i < this.Sections.transform.childCount; i++)
		{
			Transform child = this.Sections.transform.GetChild(i);
			RunnerSection section = child.GetComponent<RunnerSection>();
			if (section == null) {
				Debug.LogError("Hay mugre en Sections: " + child.name);
				continue;
			}
			section.Scene = this;
			
			// Every section gets a Zone with freshly computed bounds before being parked at the
			// exit position.
			var zone = section.GetComponent<Zone>();
			if (zone == null) {
				zone = section.gameObject.AddComponent<Zone>();
			}
			zone.UpdateBounds();
			
			Exit(section);
		}
		
        // Filled only while empty, so a later LoadPartTwo keeps the first set of originals.
        if (sectionReference.Count == 0) {
			// add it to the reference
			for (int i = 0; i < this.Sections.transform.childCount; i++)
			{
				RunnerSection section = this.Sections.transform.GetChild(i).GetComponent<RunnerSection>();
				if (section == null) continue;
				sectionReference[section.name] = section;
			}
        }
		
		for (int i = 0; i < this.Sections.transform.childCount; i++)
		{
			RunnerSection section = this.Sections.transform.GetChild(i).GetComponent<RunnerSection>();
			if (section == null) continue;
			if (section.CanCopyUsed || !section.Reference) {
				// The Contains check keeps repeated loads from adding the same object twice.
				if (!sectionPool.Contains(section)) {
					
					sectionPool.Add(section);
				}
			}
		}
		
		// add all sections to the pool
		for (int i = 0; i < this.Sections.transform.childCount; i++)
		{
			RunnerSection section = this.Sections.transform.GetChild(i).GetComponent<RunnerSection>();
			if (section == null) continue;
			// A section that cannot be copied while in use gets one clone, unless a section of
			// that name is already pooled.
			if (!section.CanCopyUsed && sectionPool.All (delegate(RunnerSection s) {
				return s.name != section.name;
			})) {
				CloneSection(runner, section);
			}
		}
		if (Subscenes == null || Subscenes.Length == 0) {
			Subscenes = new RunnerSubscene[] { new RunnerSubscene() { IncludeTags = new string[]{"All"}}};
		}
		// Cached for ActivateAll.
		this.mainCamera = Camera.main;
	}

	/// <summary>
	/// Stores the random source and runner, which endless additions and clones use later, then
	/// builds the sequence for the current mode.
	/// </summary>
	public void Reset(Runner runner, System.Random random) {
		this.random = random;
		this.runner = runner;
        if (EndlessMode) {
            ResetEndless(runner, random);
        } else {
            ResetLevel(runner, random);
        }
    }

    private void ResetEndless(Runner runner, System.Random random) {
		// sectionPool with clones
        var poolNameCounts = new Dictionary<string, int>();
        // Counts are zero-based: a name pooled once maps to 0, a name pooled twice maps to 1.
        for (int i = 0; i < sectionPool.Count; i++) {
            if (poolNameCounts.ContainsKey(sectionPool[i].name)) {
                poolNameCounts[sectionPool[i].name]++;
            } else {
                poolNameCounts[sectionPool[i].name] = 0;
            }
        }
        const int safeCloneCount = 1;
        foreach (var kv in poolNameCounts) {
            // With safeCloneCount 1, a name pooled once (count 0) gets one extra clone; names
            // pooled twice or more get none.
            for (int j = kv.Value; j < safeCloneCount; j++) {
                CloneSection(runner, sectionReference[kv.Key]);
            }
        }

        // endless sections
        for (int s = 0; s < Subscenes.Length; s++) {
            Subscenes[s].SectionPool.Clear();
            Subscenes[s].OverlaySection = null;
            for (int i = 0; i < sectionPool.Count; i++) {
                if (Subscenes[s].MatchTags(sectionPool[i])) {
                    Subscenes[s].SectionPool.Add(sectionPool[i]);
                }
            }
            // Sorting by name makes the pool order independent of the order in which sections were
            // pooled, so a given random seed gives the same picks.
            Subscenes[s].SectionPool = Subscenes[s].SectionPool.OrderBy(o => o.name).ToList();
        }
        
		lastEnd = Vector3.zero;
		this.startTimeOffset = 0f;
        currentSubscene = 0;
        // Endless mode uses only MinDistance as each subscene's length.
        currentSubsceneDistance = Subscenes[currentSubscene].MinDistance;

		SectionSequence = new List<SectionInstance>();

		// Parks every pooled section and clears its Instances before the first sections are added.
		ResetSectionPool();
        UpdateEndlessSections(Vector3.zero);
    }

	private void ResetLevel(Runner runner, System.Random random) {
        // Holds the names already added to the current subscene, so all copies of one section
        // count as a single candidate in the random pick.
        var usedNames = new HashSet<string>();
        for (int s = 0; s < Subscenes.Length; s++) {
            Subscenes[s].SectionPool.Clear();
            Subscenes[s].OverlaySection = null;
            usedNames.Clear();
            // add new section types to the pool
            for (int i = 0; i < sectionPool.Count; i++) {
                var name = sectionPool[i].name;
                
                if (!usedNames.Contains(name) && Subscenes[s].MatchTags(sectionPool[i])) {
                    usedNames.Add(name);
                    Subscenes[s].SectionPool.Add(sectionPool[i]);
                }
                
                // The overlay is looked up by name across the whole pool, whether or not it
                // matches the tags; with several objects of that name the last one wins.
                if (!string.IsNullOrEmpty(Subscenes[s].OverlaySectionName) && Subscenes[s].OverlaySectionName == name) {
                    Subscenes[s].OverlaySection = sectionPool[i];
                }
            }
            
            Subscenes[s].SectionPool = Subscenes[s].SectionPool.OrderBy(o => o.name).ToList();

            if (Subscenes[s].SectionPool.Count == 0) {
                Debug.LogError("No sections found for: " + Subscenes[s].IncludeTags.Aggregate(string.Empty, (s1, s2) => s1 + "\n" + s2));
            }
		}

		// reset used counts
		ResetSectionPool();

		// this will be populated as sections are picked
		SectionSequence = new List<SectionInstance>();

		lastEnd = Vector3.zero;
		startTimeOffset = 0f;
        
        for (int i = 0; i < Subscenes.Length; i++) {
            var set = Subscenes[i];
            
            if (set.MaxDistance < set.MinDistance) {
                set.MaxDistance = set.MinDistance;
            }
            
            // pick sections randomly
            float remainingLength = random.Next(set.MinDistance, set.MaxDistance + 1);
            while (remainingLength >= 0) {
                RunnerSection section = set.SectionPool[random.Next(0, set.SectionPool.Count)];
                
                // Compares with the entry three places back and draws once more on a match; the
                // second draw may give the same section.
                if (SectionSequence.Count > 2 && section.name.Equals(SectionSequence[SectionSequence.Count - 3].Section.name)) {
                    // re-roll once if we just got the same section again
                    section = set.SectionPool[random.Next(0, set.SectionPool.Count)];
                }
                
                int endIndex = 0;
                
                // we can choose from multiple endings too
                if (section.PossibleEnds.Length > 0) {
                    endIndex = random.Next(0, section.PossibleEnds.Length);
                    section.End = section.PossibleEnds[endIndex];
                }
                
                if (section.Start == null) {
                    Debug.LogError("Section " + section.name + " has null Start");
                }

                // Position puts the section's Start at lastEnd: a section at x 0 whose Start is at
                // x -10, with lastEnd at x 50, gets x 60, so its Start lands on 50.
                SectionInstance sectionInstance = new SectionInstance() {
                    Section = section,
                    Position =
                        lastEnd - section.Start.transform.position + section.transform.position,
                    StartTimeOffset = startTimeOffset,
                    EndIndex = endIndex,
                    Random = random,
                };
                
                SectionSequence.Add(sectionInstance);
                // Records this sequence index on the section object; a count above one means the
                // same object was picked twice, and the loop below replaces the extra picks.
                section.Instances.Add(SectionSequence.Count - 1);
                startTimeOffset += section.EndTimeDirOffset * GameVars.RotationTimePerDirection;
                var diff = section.End.transform.position - section.Start.transform.position;
                lastEnd += diff;
                remainingLength -= diff.x;

                // The overlay follows each new placement, so it ends up on the subscene's last
                // section.
                if (set.OverlaySection != null) {
                    set.OverlaySection.transform.position = sectionInstance.Position;
                }
            }
        }

        // Replace sections used more than once with unused copies or new clones
        for (int i = 0; i < SectionSequence.Count; i++) {
            // Prefers an unused pooled object of the same name and otherwise clones the original,
            // so afterwards each object serves a single index.
            if (SectionSequence[i].Section.Instances.Count > 1) {
                var newSection = sectionPool.Find(s => s.name == SectionSequence[i].Section.name && s.Instances.Count == 0);
                if (newSection == null) {
                    newSection = CloneSection(runner, sectionReference[SectionSequence[i].Section.name]);
                }
                SectionSequence[i].Section.Instances.Remove(i);
                SectionSequence[i].Section = newSection;
                newSection.Instances.Add(i);
            }
        }
        
        // Enter all sections at start. Subsequent entering is managed by UpdateSection
		for (var i = 0; i < SectionSequence.Count; i++) {
            // Each section should now list exactly its own index; a mismatch is logged, but the
            // section is still entered.
            if (SectionSequence[i].Section.Instances.Count != 1 || SectionSequence[i].Section.Instances[0] != i) {
                Debug.LogError("Inconsistent section sequence instances in ResetLevel. Index " + i + ", instances " + SectionSequence[i].Section.Instances.Count);
            }
            SectionSequence[i].Index = i;
            Enter(SectionSequence[i]);
		}

		// setup camera path
		if (Path != null) {
			var generator = Path.GetComponent<BezierGenerator>(); 
				
			List<Vector3> path = new List<Vector3>();
			path.Add(SectionSequence.First().Section.Start.position + 5 * Vector3.left);
			foreach (var instance in SectionSequence) {
				path.Add(instance.Section.End.position);
			}
			path[path.Count-1] = SectionSequence.Last().Section.EndCannon.transform.position + Vector3.right * 5;
			generator.Distance = SectionSequence.Last().EndX;
			generator.GenerateFromPoints(path);
			
			BezierMesh mesh = Path.GetComponent<BezierMesh>(); 
			mesh.UpdateMesh();
		}
	}

	/// <summary>
	/// Parks every pooled section and forgets all its placements.
	/// </summary>
	private void ResetSectionPool() {
		for (int i = 0; i < sectionPool.Count; i++) {
			Exit(sectionPool[i]);
			sectionPool[i].Instances.Clear();
		}
	}

	/// <summary>
	/// Moves every placed section and the camera to x -100 for one rendered frame, then puts the
	/// sections back at their stored positions and waits for a First-priority update.
	/// </summary>
	public IEnumerator ActivateAll() {
		foreach (var instance in SectionSequence) {
			instance.Section.transform.position = Vector3.left * 100f;
		}
		mainCamera.transform.position = new Vector3(-100f, 0f, mainCamera.transform.position.z);
		yield return TickerWait.ForRenderUpdate();
		foreach (var instance in SectionSequence) {
			instance.Section.transform.position = instance.Position;
		}
		Debug.Log("change stuff");
		yield return TickerWait.ForUpdate(TickerPriority.First);
	}

    // remove sections behind Bullet Boy, add sections ahead of him
    public void UpdateEndlessSections(Vector3 bulletBoyPos) {
        if (!EndlessMode)
            return;

        int i = 0;
        // Stops at the first section that is visible or holds the runner's last safe cannon;
        // everything before that point is dropped.
        for (; i < SectionSequence.Count; i++) {
            if (SectionSequence[i].Section.GetComponent<Renderer>().isVisible)
                break;
            if (SectionSequence[i] == runner.LastSafeCannonSectionInstance)
                break;
        }
        // this means we have no safe cannon sections AND nothing visible
        // this is possible if something big splits a section
        // then we just kill the first section so we can continue the endless level
        if (i == SectionSequence.Count) {
            i--;
        }

        // Clearing Instances makes these objects pickable again by AddSectionToEndlessSequence;
        // they are not moved here.
        for (int j = 0; j < i; j++) {
            SectionSequence[j].Section.Instances.Clear();
        }
        if (i > 0) {
            SectionSequence.RemoveRange(0, i);
        }

        // add sections to replace removed ones
        float targetDistance = 70;       // make sure have at least this many positive units of level in front of bulletBoy
        float addUpToDistance = 85;      // add sections until this distance is reached
        int iter = 20;                   // emergency exit only
        // Refills only once less than 70 units lie ahead, then adds up to 85: with lastEnd.x at
        // 150 and the player at 90, 60 units remain, so sections are added until lastEnd.x reaches
        // 175 or 20 have been added.
        if (lastEnd.x - bulletBoyPos.x < targetDistance) {
            while (lastEnd.x - bulletBoyPos.x < addUpToDistance && iter > 0) {
                iter--;
                AddSectionToEndlessSequence();
            }
        }
    }

    /// <summary>
    /// Picks uniformly among the current subscene's sections that have no placement, or clones a
    /// random one when all are in use. It appends the pick at lastEnd and moves to the next
    /// subscene once enough distance is covered.
    /// </summary>
    private void AddSectionToEndlessSequence() {
        var set = Subscenes[currentSubscene];
        if (set.MaxDistance < set.MinDistance) {
            set.MaxDistance = set.MinDistance;
        }

        int numUnusedSections = 0;
        for (int i = 0; i < set.SectionPool.Count; i++) {
            if (set.SectionPool[i].Instances.Count == 0) {
                numUnusedSections++;
            }
        }
        RunnerSection section = null;
        if (numUnusedSections == 0) {
            Debug.LogError("No more sections in pool, cloning section");
            var randIndex = random.Next(0, set.SectionPool.Count);
            // The clone joins sectionPool but not the subscene's own pool.
            section = CloneSection(runner, sectionReference[set.SectionPool[randIndex].name]);
        } else {
            // Takes the k-th unused section: with three unused and k equal to 1, the loop skips
            // the first unused one and takes the second.
            int targetUnusedSection = random.Next(0, numUnusedSections);
            for (int i = 0; i < set.SectionPool.Count; i++) {
                if (set.SectionPool[i].Instances.Count == 0) {
                    if (targetUnusedSection == 0) {
                        section = set.SectionPool[i];
                        break;
                    }
                    targetUnusedSection--;
                }
            }
        }

        if (section == null) {
            Debug.LogError("Something went wrong when choosing a random section");
            return;
        }

        int endIndex = 0;

        // we can choose from multiple endings too
        if (section.PossibleEnds.Length > 0) {
            endIndex = random.Next(0, section.PossibleEnds.Length);
            section.End = section.PossibleEnds[endIndex];
        }

        // Index continues from the last remaining entry, so it keeps rising after entries at the
        // front are removed.
        SectionInstance sectionInstance = new SectionInstance() {
            Section = section,
            Position =
                lastEnd - section.Start.transform.position + section.transform.position,
            StartTimeOffset = startTimeOffset,
            EndIndex = endIndex,
            Random = random,
            Index = SectionSequence.Count > 0 ? SectionSequence[SectionSequence.Count - 1].Index + 1 : 0,
        };

        SectionSequence.Add(sectionInstance);
        Enter(sectionInstance);
        // The position stored here is a list position that shifts after RemoveRange. Only its
        // count is read.
        section.Instances.Add(SectionSequence.Count - 1);
        startTimeOffset += section.EndTimeDirOffset * GameVars.RotationTimePerDirection;
        var diff = section.End.transform.position - section.Start.transform.position;
        lastEnd += diff;
        currentSubsceneDistance -= diff.x;
        // The last subscene never advances, so it supplies sections for the rest of the run.
        if (currentSubsceneDistance < 0 && currentSubscene < Subscenes.Length - 1) {
            currentSubscene++;
            currentSubsceneDistance = Subscenes[currentSubscene].MinDistance;
        }
    }
	
    /// <summary>
    /// Reparents the section under the runner, moves it into place and lets it reset for this
    /// placement.
    /// </summary>
    private void Enter(SectionInstance instance) {
		instance.Section.transform.parent = runner.transform;
		instance.Section.transform.position = instance.Position;
        instance.Section.EnterAsInstance(instance);
	}
	
	/// <summary>
	/// Parks a section at x -100; the comparison skips the write when it is already there.
	/// </summary>
	private void Exit(RunnerSection section) {
		Vector3 exitPos = new Vector3(-100, 0f, 0f);
		if (section.transform.position != exitPos) {
			section.transform.position = exitPos;
		}
	}
	
	/// <summary>
	/// Copies a reference section into the pool. Keeping the original's name lets name lookups, tag
	/// matching and sectionReference treat the clone as that section; it starts with no placements
	/// and parked.
	/// </summary>
	private RunnerSection CloneSection(Runner runner, RunnerSection refSection) {
		RunnerSection section = UnityEngine.Object.Instantiate<RunnerSection>(refSection);
		section.name = refSection.name;
		section.transform.parent = runner.transform;
        section.Scene = this;
		section.Reference = false;
        section.Instances.Clear();

		sectionPool.Add(section);
		Exit(section);
        Style(section);
		
		return section;
	}

    /// <summary>
    /// Walks from the runner transform up to the root and applies the current style of each
    /// SceneStyleRoot on the way.
    /// </summary>
    private void Style(RunnerSection section) {
        // apply every style root found among the parents
        for (var parent = section.transform.parent; parent != null;
             parent = parent.parent) {
            var styleRoot = parent.GetComponent<SceneStyleRoot>();
            if (styleRoot != null && styleRoot.Current != null) {
                styleRoot.Current.Apply(section.gameObject);
            }
        }
    }
	
	/// <summary>
	/// Returns the first instance whose half-open range from StartX to EndX holds x, or null.
	/// </summary>
	public RunnerSection FindSection(float x) {
		for (int i = 0; i < SectionSequence.Count; i++)
		{
			SectionInstance sectionInstance = SectionSequence[i];
			if (x >= sectionInstance.StartX && x < sectionInstance.EndX)
			{
				return sectionInstance.Section;
			}
		}
		return null;
	}

	/// <summary>
	/// True only for a cannon that is a direct child of the last section and carries a
	/// RunnerEndCannon.
	/// </summary>
	public bool IsEndCannon(Cannon cannon) {
		if (SectionSequence.Count == 0) return false;
		var lastInstance = SectionSequence[SectionSequence.Count - 1];
		return cannon.transform.parent == lastInstance.Section.transform && cannon.GetComponent<RunnerEndCannon>() != null;
	}

	public bool IsStartCannon(Cannon cannon) {
		if (SectionSequence.Count == 0) return false;
		var firstInstance = SectionSequence[0];
		return firstInstance.Section.Start.GetComponent<Cannon>() == cannon;
	}

	/// <summary>
	/// Offsets the end cannon's local position by the last instance's stored Position; returns zero
	/// when the sequence is empty or has no end cannon.
	/// </summary>
	public Vector3 EndCannonPosition {
		get {
            if (SectionSequence.Count == 0) return Vector3.zero;
            var instance = SectionSequence[SectionSequence.Count - 1];
		    var cannon = instance.Section.EndCannon;
			if (cannon == null) {
				return Vector3.zero;
			} else {
		        return cannon.transform.localPosition + instance.Position;
            }
		}
	}

	/// <summary>
	/// The Cannon on the first section's Start, or null when the sequence is empty.
	/// </summary>
	public Cannon StartCannon {
		get {
            if (SectionSequence.Count == 0) return null;
			var section = SectionSequence[0].Section;
			if (section == null) return null;
			return section.Start.GetComponent<Cannon>();
		}
	}

	/// <summary>
	/// Climbs from transform to the nearest object with a RunnerSection, itself included, then
	/// returns the sequence entry holding that section, or null.
	/// </summary>
	public SectionInstance CurrentSectionInstanceFor(Transform transform) {
		Transform child = transform;
		while (child != null && child.GetComponent<RunnerSection>() == null) {
			child = child.parent;
		}
		if (child != null)
		{
			RunnerSection section = child.GetComponent<RunnerSection>();
			for (int i = 0; i < VisibleSections.Count; i++)
			{
				if (VisibleSections[i].Section == section)
				{
					return VisibleSections[i];
				}
			}
		}
		return null;
	}
}

/// <summary>
/// Splash screen: starts the music when enabled and shows the splash view after the first update.
/// </summary>
public class RunnerSplash : BaseMonoBehaviour {

    public AudioSource Music;

    protected override void Start() {
        if (RunnerSaveGame.EnableMusic) {
            Music.Play();
        }

        RunCoroutine(StartRoutine());        
    }
    
    /// <summary>
    /// Waits one First-priority update before showing the splash view and wiring Continue to Play,
    /// then reloads level and game data.
    /// </summary>
    IEnumerator StartRoutine() {
        yield return TickerWait.ForUpdate(TickerPriority.First);
        Gui2.RunOnInstance(this, () => {
            Gui2.Instance.SplashScreenView.ShowAnimated();
            Gui2.Instance.SplashScreenView.ContinueButton.Click = Play;
        });
        RunnerLevels.Reload();
        GameVars.Reload();
    }

    /// <summary>
    /// Unhooks Continue, fades out the music, and opens level 0 until it is completed, then the
    /// level menu after that.
    /// </summary>
    void Play() {
        Gui2.Instance.SplashScreenView.HideAnimated();
        Gui2.Instance.SplashScreenView.ContinueButton.Click = null;
        MainAudio.FadeOut("musicFadeVolume", 0.5f, null);
        
        // if first not complete, then load it instead
        if (!RunnerSaveGame.GetLevel(0).Completed) {
            Runner.NextLoadLevel = 0;
            SingletonMonoBehaviour<LoadingScreen>.Instance.LoadLevel("RunnerLevel");
        } else {
            SingletonMonoBehaviour<LoadingScreen>.Instance.LoadLevel("RunnerLevelsMenu");
        }
    }
}
