/*
 * Wraps one parsed YAML node so that callers can walk maps and sequences and read scalars as text,
 * numbers or flags. load parses the text and keeps the root of the first document. get by key or
 * index returns a new wrapper every time, even when nothing matches, so a chain such as
 * get("a").get(0).i() needs no null checks. The readers parse the scalar text with the invariant
 * culture.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using YamlDotNet.Core;
using YamlDotNet.RepresentationModel;

/// <summary>
/// Read-only view of a YAML node. A missing key, index or file gives an invalid node (never null),
/// which reads as empty: Count 0, s() null, i() 0, d() 0, b() false.
/// </summary>
public class YamlObject : IEnumerable<YamlObject> {
	private readonly YamlNode node;

	private YamlObject(YamlNode node) {
		this.node = node;
	}

	public static YamlObject load(string text) {
		if (string.IsNullOrEmpty(text))
			return new YamlObject(null);
		var stream = new YamlStream();
		try {
			stream.Load(new StringReader(text));
		}
		catch (YamlException ex) {
			// Text that fails to parse is logged and gives an invalid root instead of throwing.
			Debug.LogError("YAML: " + ex.Message);
			return new YamlObject(null);
		}
		// Any later documents in the stream are ignored; a stream with no documents gives an
		// invalid node.
		return new YamlObject(stream.Documents.Count > 0 ? stream.Documents[0].RootNode : null);
	}

	public YamlObject get(string key) {
		var map = node as YamlMappingNode;
		YamlNode child = null;
		// When the node is not a map, or the key is absent, child stays null.
		if (map != null)
			map.Children.TryGetValue(new YamlScalarNode(key), out child);
		return new YamlObject(child);
	}

	public YamlObject get(int index) {
		var seq = node as YamlSequenceNode;
		// A negative or out-of-range index, or a node that is not a sequence, gives an invalid
		// node.
		return new YamlObject(seq != null && index >= 0 && index < seq.Children.Count ? seq.Children[index] : null);
	}

	public int Count {
		get {
			var seq = node as YamlSequenceNode;
			// Only sequences have a count, so a map reads as 0 here.
			return seq != null ? seq.Children.Count : 0;
		}
	}

	public IEnumerator<YamlObject> GetEnumerator() {
		var seq = node as YamlSequenceNode;
		if (seq == null)
			yield break;
		foreach (var child in seq.Children)
			yield return new YamlObject(child);
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}

	public bool valid() {
		return node != null;
	}

	public bool isSequence() {
		return node is YamlSequenceNode;
	}

	/// <summary>
	/// The scalar's own text, also for numbers ("1" for backgroundOption: 1).
	/// </summary>
	public string s() {
		var scalar = node as YamlScalarNode;
		return scalar != null ? scalar.Value : null;
	}

	// Quoted scalars are strings, so only plain ones count as numbers.
	private string plain() {
		var scalar = node as YamlScalarNode;
		return scalar != null && scalar.Style == ScalarStyle.Plain ? scalar.Value : null;
	}

	public bool isInt() {
		int value;
		return int.TryParse(plain(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
	}

	public bool isDouble() {
		double value;
		return double.TryParse(plain(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
	}

	public int i() {
		int value;
		// Unlike isInt, this also reads quoted scalars; text such as "2.7" fails here and falls
		// back to d(), truncating to 2.
		if (int.TryParse(s(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			return value;
		return (int)d();
	}

	public double d() {
		double value;
		return double.TryParse(s(), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
	}

	public bool b() {
		bool value;
		// "true" and "false" are read in any case; anything else counts as a number, so "1" is
		// true and "yes" is false.
		return bool.TryParse(s(), out value) ? value : i() != 0;
	}
}
