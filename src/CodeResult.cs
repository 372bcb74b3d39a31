/*
 * Parses a reward code's JSON and applies it to the save game. Missing or non-integer fields
 * become 0 or empty arrays, so Apply works even for an empty result.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using MiniJSON;

public class CodeResult {
    public int LevelUnlock;
    public int AddCoins;
    public int AddRevives;

    public string[] Characters = new string[0];
    public int[] StatuePieces = new int[0];

    public CodeResult(string jsontext) {
        var obj = Json.Deserialize(jsontext) as Dictionary<string, object>;
        // On unparsable JSON every field keeps its default, and a later Apply still runs
        // UnlockLevels with 0.
        if (obj == null) {
            Debug.Log("Empty code");
            return;
        }

        LevelUnlock = Int(obj, "levelUnlock");
        AddCoins    = Int(obj, "coins");
        AddRevives  = Int(obj, "revives");
        
        if (obj.ContainsKey("character") && obj["character"] is List<object>) {
            Characters    = ((List<object>) obj["character"]).Cast<string>().ToArray();
        }

        if (obj.ContainsKey("statuePieces") && obj["statuePieces"] is List<object>) {
            StatuePieces = ((List<object>)obj["statuePieces"]).Select(i => (int)((long)i)).ToArray();
        }

    }

    /// <summary>
    /// MiniJSON gives integers as long, and int is also accepted; doubles, strings and missing keys
    /// give 0.
    /// </summary>
    int Int(Dictionary<string, object> values, string key) {
        object value;
        if (values.TryGetValue(key, out value)) {
            if (value is long) {
                return (int)(long)value;
            }
            if (value is int) { 
                return (int)value;
            }
        }
        return 0;
    }

    public void Apply() {
        UnlockLevels();
        RunnerSaveGame.AddCoinsGame(AddCoins);
        RunnerSaveGame.AddRevives(AddRevives);
        if (StatuePieces != null) {
            for (int i = 0; i < StatuePieces.Length; i++) {
                // Statue pieces are 1-based level numbers, so piece 1 refers to save index 0.
                var level = RunnerSaveGame.GetLevel(StatuePieces[i]-1);
                if (level != null) {
                    // A piece is marked only on a completed level.
                    if (level.Completed) {
                        level.PieceChecked = level.PieceGrabbed = true;
                        RunnerSaveGame.SaveLevel(level);
                    }
                }
            }
        }

        if (Characters != null) {
            for (int i = 0; i < Characters.Length; i++) {
                RunnerSaveGame.SetCharacterOwned(Characters[i], true);
            }
        }

    }

    /// <summary>
    /// Completes the first LevelUnlock existing levels, resetting their pieces, and makes the next
    /// one playable. For example, 3 completes indices 0 to 2, opens index 3 and selects level 4.
    /// </summary>
    void UnlockLevels() {
        var level = LevelUnlock;
        var index = 0;
        while (index < level && RunnerLevels.GetLevel(index) != null) {
            var save = RunnerSaveGame.GetLevel(index);
            save.Completed = save.Playable = true;
            save.PieceGrabbed = false;
            save.PieceChecked = false;
            RunnerSaveGame.SaveLevel(save);
            RunnerSaveGame.SelectedLevelNumber = index+1;
            index++;
        }

        if (RunnerLevels.GetLevel(index) != null) {
            var save = RunnerSaveGame.GetLevel(index);
            save.Playable = true;
            RunnerSaveGame.SaveLevel(save);
            RunnerSaveGame.SelectedLevelNumber = index+1;
        }

        // These flags are reassigned on every Apply, including when LevelUnlock is 0.
        RunnerSaveGame.FirstPowerupTutorialComplete = level >= GameVars.EnableCoinsLevel;
        RunnerSaveGame.PowerUpStoreIntroComplete    = level > GameVars.EnableCoinsLevel;
        RunnerSaveGame.EndlessTutorialComplete      = level > GameVars.EnableCityEndlessLevel;
    }
}
