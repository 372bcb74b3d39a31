// Stands in for UnityEngine.Component, Behaviour and MonoBehaviour (messages are called by the Engine loop).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[EngineOwned] internal GameObject go;

		public GameObject gameObject => go;

		public Transform transform => go == null ? null : go.transform;

		public T GetComponent<T>() => go.GetComponent<T>();

		public T[] GetComponents<T>() => go.GetComponents<T>();

		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => go.GetComponentsInChildren(includeInactive, result);

		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessageUpwards(methodName, value, options);

		/// Each fixed step, after the FixedUpdate messages, for the stand-in's own components on active objects.
		internal virtual void OnEngineFixedUpdate(float dt) { }

		/// Each frame, after Update and before LateUpdate.
		internal virtual void OnEngineUpdate(float dt) { }
	}

	public class Behaviour : Component
	{
		internal bool enabledValue = true;

		public bool enabled
		{
			get => enabledValue;
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				if (this is MonoBehaviour mb) Engine.EnabledChanged(mb);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[EngineOwned] internal bool awoken, enableCalled, started;

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

		public void StopAllCoroutines() => Engine.StopCoroutines(this);

		public static void print(object message) => Debug.Log(message);
	}
}
