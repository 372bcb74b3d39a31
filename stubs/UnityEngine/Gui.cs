// Stands in for UnityEngine's immediate-mode GUI and gizmos (GUI, GUILayout, GUISkin, GUIStyle, Gizmos): nothing drawn. GUILayout
// places each control in a cell of fixed size, stacked down from the top-left (a horizontal group's side by side); a button
// answers true in the frame the mouse is released on its cell. The texts shown this frame are kept for the host (GUI.Shown).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { LowerRight = 8 }
	public enum TextAlignment { Left, Center, Right }

	public class GUIStyle
	{
		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; }
	}

	public class GUISkin : Object
	{
		public GUIStyle label { get; set; } = new GUIStyle();
	}

	public sealed class GUILayoutOption { }

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static GUISkin skin { get; set; } = new GUISkin();

		/// For the host: the texts that this frame's OnGUI pass showed, buttons with their cell (in GUI pixels, from the top-left).
		public static readonly List<(string text, Rect? button)> Shown = new List<(string text, Rect? button)>();

		public static void Label(Rect position, string text) => Shown.Add((text, null));
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public static class GUILayout
	{
		const float CellWidth = 120, CellHeight = 30;

		// The open groups: where each began, the size its controls took, and which way it runs; the first is the whole screen.
		sealed class Group { public float x, y, width, height; public bool horizontal; }
		static readonly List<Group> groups = new List<Group> { new Group() };

		/// Starts a behaviour's OnGUI at the top-left.
		internal static void Begin()
		{
			groups.Clear();
			groups.Add(new Group());
		}

		static Rect Next(float width, float height)
		{
			Group g = groups[groups.Count - 1];
			var cell = g.horizontal ? new Rect(g.x + g.width, g.y, width, height) : new Rect(g.x, g.y + g.height, width, height);
			if (g.horizontal) { g.width += width; g.height = Mathf.Max(g.height, height); }
			else { g.height += height; g.width = Mathf.Max(g.width, width); }
			return cell;
		}

		static void Open(bool horizontal)
		{
			Group g = groups[groups.Count - 1];
			groups.Add(new Group { x = g.horizontal ? g.x + g.width : g.x, y = g.horizontal ? g.y : g.y + g.height, horizontal = horizontal });
		}

		static void Close()
		{
			if (groups.Count == 1) return;
			Group g = groups[groups.Count - 1];
			groups.RemoveAt(groups.Count - 1);
			Next(g.width, g.height);
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			Rect cell = Next(CellWidth, CellHeight);
			GUI.Shown.Add((text, cell));
			return Input.GetMouseButtonUp(0) && cell.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
		}

		public static void Box(string text, params GUILayoutOption[] options)
		{
			Next(CellWidth, CellHeight);
			GUI.Shown.Add((text, null));
		}

		public static void BeginHorizontal(params GUILayoutOption[] options) => Open(true);
		public static void EndHorizontal() => Close();
		public static void BeginVertical(params GUILayoutOption[] options) => Open(false);
		public static void EndVertical() => Close();
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawSphere(Vector3 center, float radius) { }
	}
}
