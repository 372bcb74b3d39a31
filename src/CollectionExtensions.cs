using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

/// <summary>
/// Shuffle and DeepClone extension methods.
/// </summary>
public static class CollectionExtensions {
	/// <summary>
	/// Puts the items in a random order in place (Fisher-Yates, with the engine's random numbers).
	/// </summary>
	public static void Shuffle<T>(this IList<T> list) {
		for (var i = list.Count - 1; i > 0; i--) {
			var j = UnityEngine.Random.Range(0, i + 1);
			var item = list[i];
			list[i] = list[j];
			list[j] = item;
		}
	}

	/// <summary>
	/// A copy of everything the object serializes, as a serialize and deserialize round trip makes:
	/// [NonSerialized] fields stay default and engine objects are shared.
	/// </summary>
	public static T DeepClone<T>(this T obj) {
		return (T)Clone(obj);
	}

	static object Clone(object obj) {
		if (obj == null || obj is string || obj is UnityEngine.Object || obj.GetType().IsValueType) {
			return obj;
		}
		var array = obj as Array;
		if (array != null) {
			var copy = (Array)array.Clone();
			for (var i = 0; i < copy.Length; i++) {
				copy.SetValue(Clone(array.GetValue(i)), i);
			}
			return copy;
		}
		var clone = RuntimeHelpers.GetUninitializedObject(obj.GetType());
		for (var type = obj.GetType(); type != null; type = type.BaseType) {
			foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (!field.IsNotSerialized) {
					field.SetValue(clone, Clone(field.GetValue(obj)));
				}
			}
		}
		return clone;
	}
}
