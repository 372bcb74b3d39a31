// Stands in for UnityEngine's legacy Animation, AnimationState, AnimationClip, AnimationCurve and Keyframe: a clock over clips, and curves on transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4 }

	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys { get; set; }

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float t = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, t), new Keyframe(timeEnd, valueEnd, t, 0f));
		}

		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			var last = keys[keys.Length - 1];
			if (time >= last.time) return last.value;
			int i = 1;
			while (keys[i].time < time) i++;
			Keyframe a = keys[i - 1], b = keys[i];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * a.outTangent * dt + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * b.inTangent * dt;
		}
	}

	public class AnimationClip : Object
	{
		class Binding { public string path, property; public Type type; public AnimationCurve curve; }

		readonly List<Binding> bindings = new List<Binding>();

		public float length { get; set; }
		public WrapMode wrapMode { get; set; }

		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			bindings.RemoveAll(b => b.path == relativePath && b.type == type && (b.property == propertyName || curve == null && b.property.StartsWith(propertyName + ".")));
			if (curve == null) return;
			bindings.Add(new Binding { path = relativePath, type = type, property = propertyName, curve = curve });
			if (curve.keys.Length > 0) length = Mathf.Max(length, curve.keys[curve.keys.Length - 1].time);
		}

		public void SampleAnimation(GameObject go, float time)
		{
			var values = new Dictionary<(Transform, string), float[]>();
			foreach (var b in bindings)
			{
				if (!typeof(Transform).IsAssignableFrom(b.type)) continue;
				var t = b.path == "" ? go.transform : go.transform.Find(b.path);
				int dot = b.property.LastIndexOf('.');
				if (t == null || dot < 0) continue;
				string kind = Kind(b.property.Substring(0, dot));
				int comp = "xyzw".IndexOf(b.property[dot + 1]);
				if (kind == null || comp < 0) continue;
				if (!values.TryGetValue((t, kind), out var v)) values[(t, kind)] = v = Read(t, kind);
				v[comp] = b.curve.Evaluate(time);
			}
			foreach (var kv in values)
			{
				var t = kv.Key.Item1; var v = kv.Value;
				var v3 = new Vector3(v[0], v[1], v[2]);
				switch (kv.Key.Item2)
				{
					case "p": t.localPosition = v3; break;
					case "s": t.localScale = v3; break;
					case "e": t.localRotation = Quaternion.Euler(v3); break;
					default: t.localRotation = new Quaternion(v[0], v[1], v[2], v[3]).normalized; break;
				}
			}
		}

		static string Kind(string p)
		{
			switch (p)
			{
				case "m_LocalPosition": case "localPosition": return "p";
				case "m_LocalScale": case "localScale": return "s";
				case "localEulerAngles": case "localEulerAnglesRaw": case "localEulerAnglesBaked": return "e";
				case "m_LocalRotation": case "localRotation": return "r";
				default: return null;
			}
		}

		static float[] Read(Transform t, string kind)
		{
			var q = t.localRotation;
			var v = kind == "p" ? t.localPosition : kind == "s" ? t.localScale : q.eulerAngles;
			return kind == "r" ? new[] { q.x, q.y, q.z, q.w } : new[] { v.x, v.y, v.z, 0f };
		}
	}

	[Serializable]
	public class AnimationState
	{
		internal Animation owner;
		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public bool enabled { get; set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public float length => clip != null ? clip.length : 0f;

		public float normalizedTime
		{
			get => length > 0f ? time / length : 0f;
			set => time = value * length;
		}

		internal float SampleTime
		{
			get
			{
				float len = length;
				if (len <= 0f) return 0f;
				switch (Wrap)
				{
					case WrapMode.Loop: return Mathf.Repeat(time, len);
					case WrapMode.PingPong: return Mathf.PingPong(time, len);
					default: return Mathf.Clamp(time, 0f, len);
				}
			}
		}

		internal WrapMode Wrap => wrapMode != WrapMode.Default ? wrapMode : owner.wrapMode != WrapMode.Default ? owner.wrapMode : WrapMode.Once;
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		AnimationClip defaultClip;
		[NonSerialized] bool autoPlayed;

		public WrapMode wrapMode { get; set; }

		public AnimationClip clip
		{
			get => defaultClip;
			set { defaultClip = value; if (value != null && states.All(s => s.clip != value)) AddClip(value, value.name); }
		}

		public bool isPlaying => states.Any(s => s.enabled);

		public AnimationState this[string name] => State(name);

		public IEnumerator GetEnumerator() => states.ToList().GetEnumerator();

		public void AddClip(AnimationClip clip, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { owner = this, clip = clip, name = newName, wrapMode = clip.wrapMode });
		}

		// A clip nobody added is a blank clip of length 0.
		AnimationState State(string name)
		{
			var s = states.FirstOrDefault(x => x.name == name);
			if (s == null) AddClip(new AnimationClip { name = name }, name);
			return s ?? states[states.Count - 1];
		}

		public AnimationClip GetClip(string name) => State(name).clip;

		public bool Play()
		{
			if (defaultClip == null) return false;
			return Play(states.First(s => s.clip == defaultClip).name);
		}

		public bool Play(string animation)
		{
			var s = State(animation);
			foreach (var o in states) if (o != s) { o.enabled = false; o.time = 0f; }
			if (!s.enabled) s.time = s.speed < 0f ? s.length : 0f;
			s.enabled = true;
			autoPlayed = true;
			return true;
		}

		public void Stop()
		{
			foreach (var s in states) { s.enabled = false; s.time = 0f; }
		}

		public void Rewind() { foreach (var s in states) s.time = 0f; }

		public void Sample()
		{
			foreach (var s in states) if (s.enabled && s.clip != null) s.clip.SampleAnimation(gameObject, s.SampleTime);
		}

		internal override void OnEngineUpdate(float dt)
		{
			if (!autoPlayed) { autoPlayed = true; Play(); }
			foreach (var s in states.ToList())
			{
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				bool ended = s.speed >= 0f ? s.time >= s.length : s.time <= 0f;
				if (s.clip != null) s.clip.SampleAnimation(gameObject, s.SampleTime);
				if (ended && s.Wrap == WrapMode.Once) { s.enabled = false; s.time = 0f; }
			}
		}
	}
}
