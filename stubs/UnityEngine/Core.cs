// Stands in for Unity's Time, Application, Screen, SystemInfo, Debug, ScriptableObject, TextAsset and the attributes src uses.
using System;

namespace UnityEngine
{
	public static class Time
	{
		public static float time => (float)(Engine.inFixed ? Engine.fixedTime : Engine.time);
		public static float deltaTime => Engine.inFixed ? Engine.fixedDeltaTime : Engine.FrameTime * Engine.timeScale;
		public static float unscaledDeltaTime => Engine.FrameTime;
		public static float fixedTime => (float)Engine.fixedTime;
		public static float fixedDeltaTime { get => Engine.fixedDeltaTime; set => Engine.fixedDeltaTime = value; }
		public static float timeScale { get => Engine.timeScale; set => Engine.timeScale = value; }
		public static int frameCount => Engine.frameCount;
		public static int renderedFrameCount => Engine.frameCount;
		/// <summary>
		/// Counted from frames at the unscaled frame time, not measured by the clock as in Unity:
		/// 120 frames at a 1/60 s frame time read as 2 s, however long they took.
		/// </summary>
		public static float realtimeSinceStartup => Engine.frameCount * Engine.FrameTime;
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17
	}

	public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		internal static void Log(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

		public static bool isPlaying => Engine.IsPlaying;
		/// <summary>
		/// True whenever the loop is not playing, unlike Unity, where it tells whether the code
		/// runs inside the Editor at all.
		/// </summary>
		public static bool isEditor => !Engine.IsPlaying;
		public static RuntimePlatform platform => Engine.Platform;
		public static string absoluteURL => Engine.AbsoluteURL;
		public static int targetFrameRate { get; set; } = -1;
		public static string loadedLevelName => Engine.loadedLevelName;

		public static string persistentDataPath
		{
			get
			{
				string path = System.IO.Path.Combine(Engine.DataFolder, "persistent");
				System.IO.Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void LoadLevel(string name) => Engine.LoadLevel(name, false);
		public static void LoadLevelAdditive(string name) => Engine.LoadLevel(name, true);
		public static void ExternalEval(string script) { if (Engine.InPage) Engine.ExternalEval?.Invoke(script); }
		/// <summary>
		/// Writes no file in this stub, unlike Unity, which saves a PNG of the screen under the
		/// filename.
		/// </summary>
		public static void CaptureScreenshot(string filename, int superSize) { }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	/// The device's screen: the host may set its size.
	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
		public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
		public static string deviceModel => "PC";
		public static string deviceName => Environment.MachineName;
		/// What Unity answers where the device has no such identifier.
		public static string deviceUniqueIdentifier => "n/a";
	}

	public static class Debug
	{
		static void Write(string prefix, object message, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Out.WriteLine(prefix + text);
			// Listeners get an empty stack trace here, where Unity normally passes the logging
			// call's trace.
			Application.Log(text, "", type);
		}

		public static void Log(object message) => Write("", message, LogType.Log);
		public static void LogWarning(object message) => Write("Warning: ", message, LogType.Warning);
		/// <summary>
		/// The context is ignored in this stub; Unity uses it to point at the object in the Editor.
		/// </summary>
		public static void LogWarning(object message, Object context) => Write("Warning: ", message, LogType.Warning);
		public static void LogError(object message) => Write("Error: ", message, LogType.Error);

		public static void LogException(Exception exception)
		{
			Console.Out.WriteLine("Exception: " + exception);
			Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}

		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Cloner.CreateInstance(type);
			so.name = "";
			foreach (string message in new[] { "Awake", "OnEnable" })
			{
				var m = Engine.FindMessage(type, message, false);
				if (m != null) Engine.Guard(() => m.Invoke(so, null));
			}
			return so;
		}
	}

	public class TextAsset : Object
	{
		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			this.bytes = bytes;
		}

		public byte[] bytes { get; }

		public string text => new System.IO.StreamReader(new System.IO.MemoryStream(bytes), System.Text.Encoding.UTF8, true).ReadToEnd();
	}

	public sealed class SerializeField : Attribute { }

	public sealed class HideInInspector : Attribute { }

	public sealed class RangeAttribute : Attribute
	{
		/// <summary>
		/// Min and max are dropped here, unlike Unity's RangeAttribute, which keeps them as public
		/// fields.
		/// </summary>
		public RangeAttribute(float min, float max) { }
	}

	public sealed class ExecuteInEditMode : Attribute { }

	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}
}
