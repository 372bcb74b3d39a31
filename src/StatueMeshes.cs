/*
 * Holds the statue list, each entry a resource path, part names and a scale, in one asset loaded
 * by name from Resources. When no such asset loads, an empty instance is created, so the list is
 * empty rather than null.
 */
using System;
using UnityEngine;

public class StatueMeshes : ScriptableObject
{
    private const string assetName = "StatueMeshes";
    private const string path = "Meshes/Statues/Resources";
    private static StatueMeshes instance;

    [Serializable]
    public class Statue
    {
        public string Resource;
        public string[] PartNames;

        public float Scale = 1f;
    }

    public Statue[] Statues = new Statue[0];

    public void LocalizePartNames()
    {
        for (int j = 0; j < Statues.Length; j++)
        {
            for (int i = 0; i < Statues[j].PartNames.Length; i++)
            {
                // Term keys are one-based, so the second part of the first statue reads the term
                // Statue1Part2.
                Statues[j].PartNames[i] = I2.Loc.LocalizationManager.GetTermTranslation("Statue" + (j + 1) + "Part" + (i + 1), false);
            }
        }
    }

    public static StatueMeshes Instance
    {
        get
        {
            if (instance == null)
            {
                // The loaded asset is cached in the static field, so later reads skip
                // Resources.Load.
                instance = Resources.Load(assetName) as StatueMeshes;
                if (instance == null)
                {
                    instance = CreateInstance<StatueMeshes>();
                }
            }

            return instance;
        }
    }
}
