/*
 * Places one whole copy of each statue prefab listed in StatueMeshes under a numbered container
 * below this object, then shows one copy at a time. Regenerate fills the Statues array that
 * Activate walks, so it has to run first.
 */
using UnityEngine;

public class StatuesGenerator : GeneratorBehaviour
{
    public GameObject[] Statues;

    public override void Regenerate()
    {
        // Entries line up with StatueMeshes by index, as in StatuePieces.
        Statues = new GameObject[StatueMeshes.Instance.Statues.Length];
        for (int s = 0; s < StatueMeshes.Instance.Statues.Length; s++)
        {
            var statue = StatueMeshes.Instance.Statues[s];

            var prefab = (GameObject)Resources.Load(statue.Resource);
            if (prefab == null)
            {
                Debug.LogError("Can't find statue " + statue.Resource);
                // A missing prefab leaves its entry null, skipped by Activate; the later statues
                // are still built.
                continue;
            }

            // The container is named one-based, so the statue at index 0 goes under Statue1.
            var statueContainer = CreateOrGet("Statue" + (s + 1), transform);

            Statues[s] = Instantiate(prefab);

            // Position is set after parenting, so the statue sits at its container.
            Statues[s].transform.parent = statueContainer;
            Statues[s].transform.localPosition = Vector3.zero;

        }
    }

    /// <summary>
    /// Finds a direct child by name, or creates one at identity; either way the child takes this
    /// object's layer and is made active.
    /// </summary>
    private Transform CreateOrGet(string name, Transform parent)
    {
        var child = parent.Find(name);
        if (child == null)
        {
            child = new GameObject(name).transform;
            child.parent = parent;
            child.localPosition = Vector3.zero;
            child.localScale = Vector3.one;
            child.localRotation = Quaternion.identity;
        }
        child.gameObject.layer = gameObject.layer;
        child.gameObject.SetActive(true);
        return child;
    }

    /// <summary>
    /// Only the copy at statueIndex stays active, and an index outside the array hides every copy.
    /// Containers are left on; only the copies are toggled.
    /// </summary>
    public void Activate(int statueIndex)
    {
        for (int s = 0; s < Statues.Length; s++)
        {
            if (Statues[s] != null) Statues[s].SetActive(s == statueIndex);
        }
    }
}
