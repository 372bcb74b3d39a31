/*
 * Rebuilds one pad prefab instance under this object for each child of LevelButtonsParent, copying
 * that button's world position, rotation and local scale, and marks the pads not editable.
 */
using UnityEngine;

public class LevelButtonPadGenerator : GeneratorBehaviour
{
    public GameObject LevelPadPrefab;
    public Transform LevelButtonsParent;

    public override void Regenerate()
    {
        // DestroyImmediate removes the child at once so childCount drops. A deferred Destroy would
        // leave the count unchanged and the loop would not end.
        while (transform.childCount > 0)
        {
            DestroyImmediate(transform.GetChild(0).gameObject);
        }

        for (int i = 0; i < LevelButtonsParent.childCount; i++)
        {
            Transform levelButton = LevelButtonsParent.GetChild(i);
            GameObject pad = Instantiate(LevelPadPrefab);
            pad.transform.parent = transform;
            pad.transform.position = levelButton.transform.position;
            pad.transform.rotation = levelButton.transform.rotation;
            pad.transform.localScale = levelButton.transform.localScale;
            pad.SetHideFlagsRecursive(HideFlags.NotEditable);
        }
    }
}
