/*
 * Wraps a string-keyed dictionary of level progress flags and the level index so it round-trips
 * through MiniJSON. Each property reads and writes one key. Getters fall back to 0 or false when a
 * key is missing or holds another type. LevelResource is a plain field outside the dictionary, so
 * ToJson leaves it out.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

[Serializable]
public class RunnerLevelSave
{
    /// <summary>
    /// Deserialized JSON numbers come back as long, while values set through properties are int, so
    /// both are accepted.
    /// </summary>
    private int Int(string s)
    {
        object o;
        if (values.TryGetValue(s, out o))
        {
            if (o is long)
            {
                return (int)(long)o;
            }
            else if (o is int)
            {
                return (int)o;
            }
        }
        return 0;
    }

    private bool Bool(string s)
    {
        object o;
        if (values.TryGetValue(s, out o))
        {
            if (o is bool)
            {
                return (bool)o;
            }
        }
        return false;
    }

    public int LevelIndex
    {
        // The stored key is "LevelNumber", not the property name, and that key is what appears in
        // the JSON.
        get { return Int("LevelNumber"); }
        set { values["LevelNumber"] = value; }
    }

    public string LevelResource;

    public bool Completed
    {
        get { return Bool("Completed"); }
        set { values["Completed"] = value; }
    }

    public bool CompletedChecked
    {
        get { return Bool("CompletedChecked"); }
        set { values["CompletedChecked"] = value; }
    }

    public bool PlayableCheck
    {
        get { return Bool("PlayableCheck"); }
        set { values["PlayableCheck"] = value; }
    }

    public bool Playable
    {
        get { return Bool("Playable"); }
        set { values["Playable"] = value; }
    }

    public bool PieceChecked
    {
        get { return Bool("PieceChecked"); }
        set { values["PieceChecked"] = value; }
    }

    public bool PieceGrabbed
    {
        get { return Bool("PieceGrabbed"); }
        set { values["PieceGrabbed"] = value; }
    }

    Dictionary<string, object> values = new Dictionary<string, object>();

    public string ToJson()
    {
        return Json.Serialize(values);
    }

    public static RunnerLevelSave FromJson(string json)
    {
        RunnerLevelSave retVal = new RunnerLevelSave();

        object res = Json.Deserialize(json);
        // Any result that is not a JSON object leaves the new save with its empty dictionary, so
        // every getter returns its default.
        if (res is Dictionary<string, object>)
        {
            retVal.values = res as Dictionary<string, object>;
        }
        return retVal;
    }
}
