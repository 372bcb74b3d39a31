using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using MiniJSON;
using YamlDotNet.Core;
using YamlDotNet.RepresentationModel;

/// <summary>
/// Typed key/value store behind RunnerSaveGame, saved as one YAML map: ints and floats plain (a
/// float always with a point or exponent), strings double-quoted.
/// </summary>
public class SaveGameStore
{
	private Dictionary<string, object> values = new Dictionary<string, object>();

	public event Action Changed;

	public SaveGameStore()
	{
	}

	/// <summary>
	/// Parses the text Save() wrote; empty or unreadable text gives an empty store.
	/// </summary>
	public SaveGameStore(string serialized)
	{
		if (string.IsNullOrEmpty(serialized))
			return;
		var stream = new YamlStream();
		try
		{
			stream.Load(new StringReader(serialized));
		}
		catch (YamlException)
		{
			return;
		}
		var map = stream.Documents.Count > 0 ? stream.Documents[0].RootNode as YamlMappingNode : null;
		if (map == null)
			return;
		foreach (var pair in map.Children)
		{
			var key = pair.Key as YamlScalarNode;
			var scalar = pair.Value as YamlScalarNode;
			if (key == null || scalar == null)
				continue;
			values[key.Value] = Parse(scalar);
		}
	}

	private static object Parse(YamlScalarNode scalar)
	{
		var text = scalar.Value ?? string.Empty;
		if (scalar.Style == ScalarStyle.Plain)
		{
			int i;
			if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
				return i;
			float f;
			if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
				return f;
		}
		return text;
	}

	public int GetInt(string key, int defaultValue)
	{
		object value;
		return values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
	}

	public float GetFloat(string key, float defaultValue)
	{
		object value;
		return values.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
	}

	public string GetString(string key, string defaultValue)
	{
		object value;
		return values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
	}

	public void SetInt(string key, int value)
	{
		values[key] = value;
	}

	public void SetFloat(string key, float value)
	{
		values[key] = value;
	}

	public void SetString(string key, string value)
	{
		values[key] = value ?? string.Empty;
	}

	public void DeleteAll()
	{
		values.Clear();
		if (Changed != null)
			Changed();
	}

	public string Save()
	{
		var map = new YamlMappingNode();
		foreach (var pair in values)
		{
			YamlScalarNode value;
			if (pair.Value is string)
			{
				value = new YamlScalarNode((string)pair.Value) { Style = ScalarStyle.DoubleQuoted };
			}
			else
			{
				var text = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture) : ((int)pair.Value).ToString(CultureInfo.InvariantCulture);
				int whole;
				if (pair.Value is float && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole))
					text += ".0";
				value = new YamlScalarNode(text) { Style = ScalarStyle.Plain };
			}
			map.Add(new YamlScalarNode(pair.Key) { Style = ScalarStyle.DoubleQuoted }, value);
		}
		var writer = new StringWriter();
		new YamlStream(new YamlDocument(map)).Save(writer, false);
		return writer.ToString();
	}

	/// <summary>
	/// Merges another copy of the save into this one: keys only in other are copied; for numbers
	/// the larger value wins (counters and 0/1 flags only grow); a JSON object string (a level's
	/// progress) takes the OR of its flags and the larger of its numbers; any other string keeps
	/// this copy's value unless it is empty.
	/// </summary>
	public void Merge(SaveGameStore other)
	{
		foreach (var pair in other.values)
		{
			object mine;
			if (!values.TryGetValue(pair.Key, out mine))
				values[pair.Key] = pair.Value;
			else if (mine is int && pair.Value is int)
				values[pair.Key] = Math.Max((int)mine, (int)pair.Value);
			else if (mine is float && pair.Value is float)
				values[pair.Key] = Math.Max((float)mine, (float)pair.Value);
			else if (mine is string && pair.Value is string)
				values[pair.Key] = MergeString((string)mine, (string)pair.Value);
		}
		if (Changed != null)
			Changed();
	}

	private static string MergeString(string mine, string theirs)
	{
		if (mine.Length == 0)
			return theirs;
		var mineJson = mine.StartsWith("{") ? Json.Deserialize(mine) as Dictionary<string, object> : null;
		var theirJson = theirs.StartsWith("{") ? Json.Deserialize(theirs) as Dictionary<string, object> : null;
		if (mineJson == null || theirJson == null)
			return mine;
		foreach (var pair in theirJson)
		{
			object value;
			if (!mineJson.TryGetValue(pair.Key, out value))
				mineJson[pair.Key] = pair.Value;
			else if (value is bool && pair.Value is bool)
				mineJson[pair.Key] = (bool)value || (bool)pair.Value;
			else if (value is long && pair.Value is long)
				mineJson[pair.Key] = Math.Max((long)value, (long)pair.Value);
		}
		return Json.Serialize(mineJson);
	}
}
