// Stands in for UnityEngine.Input, Touch and KeyCode: the state the host's device (InputDevice) sets between frames, read by the game during the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Ended = 3 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303, LeftShift = 304,
		Mouse0 = 323, Mouse1, Mouse2,
	}

	// The host's device: each change is seen by the game during the frame after the call (Down/Up for that frame only).
	public static class InputDevice
	{
		// A button is held from frame `down` (inclusive) to frame `up` (exclusive).
		internal class Press { public int down = int.MaxValue, up = int.MaxValue; }

		internal static readonly Dictionary<KeyCode, Press> presses = new Dictionary<KeyCode, Press>();
		internal static Vector3 mouse;

		static InputDevice() { Engine.OnReset += Clear; }

		internal static int Next => Time.frameCount + 1;

		public static void Clear() { presses.Clear(); mouse = Vector3.zero; }

		public static void SetKey(KeyCode key, bool down)
		{
			bool held = Input.GetKeyAt(key, Next);
			if (down == held) return;
			if (down) presses[key] = new Press { down = Next };
			else presses[key].up = Next;
		}

		// A press and a release: down during the next three frames (1/20 s, as a player's touch lasts: at least two fixed
		// steps of 1/50 s see it held, so a recording keeps its press and release apart), up during the one after.
		public static void PressKey(KeyCode key) { presses[key] = new Press { down = Next, up = Next + 3 }; }

		public static void SetMouse(Vector3 position, bool down) { SetMouse(position); SetKey(KeyCode.Mouse0, down); }

		public static void SetMouse(Vector3 position) { mouse = position; }
	}

	public static class Input
	{
		public static Vector3 mousePosition => InputDevice.mouse;
		// The host's device has a mouse and keys, no touch screen.
		public static Touch[] touches => new Touch[0];
		public static int touchCount => touches.Length;
		public static Touch GetTouch(int index) => touches[index];

		internal static bool GetKeyAt(KeyCode key, int frame) =>
			InputDevice.presses.TryGetValue(key, out var p) && p.down <= frame && frame < p.up;

		public static bool GetKey(KeyCode key) => GetKeyAt(key, Time.frameCount);
		public static bool GetKeyDown(KeyCode key) => InputDevice.presses.TryGetValue(key, out var p) && p.down == Time.frameCount;
		public static bool GetKeyUp(KeyCode key) => InputDevice.presses.TryGetValue(key, out var p) && p.up == Time.frameCount;

		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
	}
}
