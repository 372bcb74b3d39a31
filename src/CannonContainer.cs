/*
 * Shared base for the cannon arrangements. It finds the generated cannon children and, in play
 * mode, gives the object an empty mesh carrying the subclass's bounds plus a renderer. It then
 * registers Tick, which calls the subclass's AtTime with the fixed game time, so subclasses must
 * fill bounds before calling InitializeOnStart.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class CannonContainer : BaseMonoBehaviour {
    public GameObject cannonPrefab;

    protected Bounds bounds;
    protected List<GameObject> cannons = new List<GameObject>();
    public CannonDefinition[] Sequence;
    public bool IsSafeStart;
    public Cannon SafeStartReplacement;

    /// <summary>
    /// Removes every cannonHolder, then numbered cannons from count upward until the first missing
    /// index, leaving those below count.
    /// </summary>
    void destroyCannons(int count) {
        while (true) {
            Component c = this.FindChild("cannonHolder");
            if (c == null) {
                break;
            }
            DestroyImmediate(c.gameObject);
        }
        int i = count;
        while (true) {
            Component c = this.FindChild("GeneratedCannon" + i);
            if (c == null) {
                break;
            }
            DestroyImmediate(c.gameObject);
            i++;
        }
    }

    /// <summary>
    /// Collects GeneratedCannon0, 1, … in index order, and a gap at any index ends the list there.
    /// </summary>
    protected void UpdateCannonList() {
        cannons = new List<GameObject>();
        int i = 0;
        while (true) {
            Component c = this.FindChild("GeneratedCannon" + i);
            if (c == null) {
                break;
            }
            cannons.Add(c.gameObject);
            i++;
        }
    }

    protected void InitializeOnStart() {
        UpdateCannonList();

        if (Application.isPlaying) {
            Mesh m = new Mesh();
            Bounds b = bounds;
            // Mesh bounds are taken relative to the object, so the world-space centre is offset by
            // its position.
            b.center -= transform.position;
            m.bounds = b;
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter == null) {
                filter = gameObject.AddComponent<MeshFilter>();
            }
            filter.mesh = m;
            if(GetComponent<Renderer>() == null) {
                gameObject.AddComponent<MeshRenderer>();
            }
        }

        if (Application.isPlaying) {
            LocalTickerAdd(TickerPriority.CannonCannon, () => Tick());
        }
    }

    public virtual void AtTime(float time) { }

    public void Tick() {
        AtTime(GameTime.FixedTime);
    }
}
