// Stands in for UnityEngine.Object: destroyed objects equal null, Instantiate deep-copies, Destroy at end of frame.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, DontSaveInEditor = 4, NotEditable = 8, DontSave = 52 }

	public class Object
	{
		static int nextId;
		readonly int instanceId = ++nextId;
		internal bool destroyed;
		string objectName;

		public string name
		{
			get { return this is Component c ? (c.gameObject == null ? null : c.gameObject.name) : objectName; }
			set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() => instanceId;

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public static implicit operator bool(Object o) => !IsNull(o);

		public override bool Equals(object o) => o is Object other ? this == other : (o == null && destroyed);

		public override int GetHashCode() => instanceId;

		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static Object Instantiate(Object original) => Cloner.Clone(original, null, null);

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, position, rotation);

		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null);

		public static void Destroy(Object obj) => Engine.DestroyLater(obj, 0f);

		public static void Destroy(Object obj, float t) => Engine.DestroyLater(obj, t);

		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// For a child object this marks its whole root here, whereas Unity's DontDestroyOnLoad
			// works only on root objects or their components and warns for the others.
			if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

		public static Object[] FindObjectsOfType(Type type)
		{
			// Asking for Object gives only the active GameObjects here, while Unity would list
			// components and other loaded objects as well.
			if (type == typeof(GameObject) || type == typeof(Object))
				return Engine.sceneObjects.Where(g => g.activeInHierarchy).ToArray<Object>();
			return Engine.sceneObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray<Object>();
		}

		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
	}

	/// Deep copy of a GameObject tree for Object.Instantiate.
	static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (srcRoot == null)
			{
				var copy = (Object)CreateInstance(original.GetType());
				map[original] = copy;
				CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var gos = new List<GameObject>();
			GameObject root = CopyTree(srcRoot, null, map, gos);
			root.name = srcRoot.name + "(Clone)";
			foreach (var kv in map.ToList())
				if (kv.Key is Component sc)
					CopyFields(sc, (Component)kv.Value, map);
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			foreach (GameObject go in gos)
				Engine.Register(go);
			Engine.Activate(root);
			return map.TryGetValue(original, out object result) ? (Object)result : root;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<GameObject> gos)
		{
			var go = new GameObject(src.name, false);
			go.layer = src.layer;
			go.tag = src.tag;
			go.hideFlags = src.hideFlags;
			go.activeSelfValue = src.activeSelf;
			map[src] = go;
			gos.Add(go);
			foreach (Component c in src.components.ToList())
			{
				Component copy = c is Transform ? go.transform : (Component)CreateInstance(c.GetType());
				if (!(c is Transform)) go.Attach(copy);
				map[c] = copy;
			}
			Transform t = go.transform, st = src.transform;
			t.localPositionValue = st.localPosition;
			t.localRotationValue = st.localRotation;
			t.localScaleValue = st.localScale;
			if (parent != null) t.AttachTo(parent);
			foreach (Transform child in st.children.ToList())
				CopyTree(child.gameObject, t, map, gos);
			return go;
		}

		internal static object CreateInstance(Type type)
		{
			try { return Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(type); }
		}

		static FieldInfo[] Fields(Type type)
		{
			lock (fieldCache)
			{
				if (fieldCache.TryGetValue(type, out FieldInfo[] fs)) return fs;
				var list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (t.Assembly == typeof(Object).Assembly ? !f.IsDefined(typeof(EngineOwnedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType) : Serialized(f))
							list.Add(f);
				return fieldCache[type] = list.ToArray();
			}
		}

		/// Unity's rule for the game's own fields: public or [SerializeField], not [NonSerialized] or readonly, of a serializable type;
		/// the others keep the value the constructor gives them. The stand-in's own types copy every field.
		static bool Serialized(FieldInfo f) =>
			(f.IsPublic || f.IsDefined(typeof(SerializeField))) && (f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && SerializableType(f.FieldType, true);

		static bool SerializableType(Type t, bool allowContainer)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == typeof(Object).Assembly) return true;
			if (t.IsArray) return allowContainer && t.GetArrayRank() == 1 && SerializableType(t.GetElementType(), false);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return allowContainer && SerializableType(t.GetGenericArguments()[0], false);
			return (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !t.IsGenericType && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			// A struct is copied as one value, so lists or arrays inside it stay shared with the
			// original, while Unity's Instantiate gives the clone its own.
			if (v == null || v is string || v.GetType().IsValueType) return v;
			// The map makes two fields that share one list or serializable object also share one
			// copy, while Unity's serializer gives each field its own copy and turns a null
			// serializable class field into a new instance.
			if (map.TryGetValue(v, out object mapped)) return mapped;
			if (v is Object) return v;
			Type t = v.GetType();
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = copy;
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				map[v] = list;
				foreach (object item in (IList)v) list.Add(CopyValue(item, map));
				return list;
			}
			if ((t.Attributes & TypeAttributes.Serializable) != 0 && t.Assembly != typeof(object).Assembly && !(v is Delegate))
			{
				object copy = CreateInstance(t);
				map[v] = copy;
				CopyFields(v, copy, map);
				return copy;
			}
			return v;
		}
	}

	/// Marks the stand-in's own bookkeeping fields that Instantiate must not copy.
	[AttributeUsage(AttributeTargets.Field)]
	sealed class EngineOwnedAttribute : Attribute { }
}
