/*
 * Copies the numbered part models of each statue prefab into a Statue/Part container tree under
 * this object, then shows one part at a time. Regenerate reads the statue list from StatueMeshes,
 * loads each prefab from Resources and fills Statues with the part containers. Activate walks that
 * array, so it needs Regenerate to have run first. Container names are one-based, as
 * Statue1/Part1.
 */
using System;
using UnityEngine;

public class StatuePieces : GeneratorBehaviour
{
    [Serializable]
    public class Statue
    {
        public GameObject[] Parts;
    }

    public Statue[] Statues;

    public override void Regenerate()
    {
        // Indexes here match StatueMeshes one for one, so a statue keeps its position even when an
        // earlier prefab is missing.
        Statues = new Statue[StatueMeshes.Instance.Statues.Length];
        for (int s = 0; s < StatueMeshes.Instance.Statues.Length; s++)
        {
            var statue = StatueMeshes.Instance.Statues[s];

            var prefab = (GameObject)Resources.Load(statue.Resource);
            if (prefab == null)
            {
                Debug.LogError("Can't find statue " + statue.Resource);
                // A missing prefab leaves its entry of Statues null; the later statues are still
                // built.
                continue;
            }

            // Parts is sized by the number of part names, while the loop below counts children
            // named Part1, Part2 and so on, so a prefab may not have more Part children than
            // names.
            Statues[s] = new Statue
            {
                Parts = new GameObject[statue.PartNames.Length]
            };

            // We find ChildParts in a statue
            int partIndex = 1;
            // Counting stops at the first missing number: with children Part1, Part2 and Part4,
            // only two parts are copied.
            while (true)
            {
                var partName = "Part" + partIndex;
                var child = prefab.transform.FindChild(partName);

                // When we don't find anymore parts, we are out of the loop.
                if (child == null)
                    break;

                // Existing containers are reused and their old models cleared, so regenerating
                // replaces the copies rather than stacking them.
                var statueContainer = CreateOrGet("Statue" + (s + 1), transform);
                var part = CreateOrGet("Part" + partIndex, statueContainer);

                // Remove Old Part Model
                while(part.childCount > 0)
                    DestroyImmediate(part.GetChild(0).gameObject);

                // init new Part with goal to only change the textures
                var partModel = Instantiate(child.gameObject);
                // Assigning a parent keeps the world scale and rewrites the local one, so the
                // prefab's local scale is saved here and restored after parenting.
                var scale = partModel.transform.localScale;
                partModel.transform.parent = part;
                partModel.transform.localPosition = Vector3.zero;
                partModel.transform.localScale = scale;
                partModel.transform.localRotation = Quaternion.identity;
                partModel.layer = gameObject.layer;
                partModel.SetLayerRecursive(gameObject.layer);

                // The copied models are flagged not to be saved in the editor; the containers
                // holding them carry no such flag.
                partModel.SetHideFlagsRecursive(HideFlags.DontSaveInEditor);

                // The container is stored rather than the model, so Activate switches the
                // container.
                Statues[s].Parts[partIndex - 1] = part.gameObject;

                ++partIndex;
            }
        }
    }

    /// <summary>
    /// Looks up a direct child by name, or makes one at identity under the parent. Both paths set
    /// the layer and activate the child.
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
    /// Turns on every statue container and only the part container matching both indexes; an index
    /// outside the arrays hides all parts. Null statues are skipped.
    /// </summary>
    public void Activate(int statueIndex, int pieceIndex)
    {
        for (int s = 0; s < Statues.Length; s++)
        {
            if (Statues[s] == null) continue;
            for (int p = 0; p < Statues[s].Parts.Length; p++)
            {
                Statues[s].Parts[p].transform.parent.gameObject.SetActive(true);
                Statues[s].Parts[p].transform.gameObject.SetActive(s == statueIndex && p == pieceIndex);
            }
        }
    }
}
