/*
 * Holds the table that maps character ids to prefabs, as a lazily loaded singleton asset. The
 * asset comes from Resources or, if it is absent, from an empty in-memory instance. Lookups scan
 * List in order.
 */
using UnityEngine;
using System.Collections.Generic;

public class Characters : ScriptableObject {
    private const string assetName = "Characters";
    private const string path = "Game/Prefabs/Characters/Resources";

    #region singleton

    private static Characters instance;

    private static Characters InstanceFromStore() {
        if (instance == null) {
            instance = Resources.Load(assetName) as Characters;
            if (instance == null) {
                instance = CreateInstance<Characters>();
            }
        }
        return instance;
    }

    public static Characters Instance {
        get {
            return InstanceFromStore();
        }
    }

    #endregion

    [System.Serializable]
    public class CharacterDef {
        public string Id;
        public GameObject Prefab;
    }

    public CharacterDef[] List = new CharacterDef[0];

    public GameObject FindPrefab(string character) {
        for (int i = 0; i < List.Length; i++) {
            // The first entry with a matching Id wins, and null is returned when no entry matches.
            if (List[i].Id == character) {
                return List[i].Prefab;
            }
        }
        return null;
    }

    public Character FindCharacter(string character) {
        var prefab = FindPrefab(character);
        if (prefab != null) {
            var ch = prefab.GetComponent<Character>();
            // Id is written onto the component of the prefab asset itself, not onto a spawned
            // copy.
            ch.Id = character;
            return ch;
        }
        return null;
    }

}
