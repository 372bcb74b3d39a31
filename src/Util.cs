using System.Collections;
using UnityEngine;

/// <summary>
/// Aim angles and directions, and material fades run on the ticker.
/// </summary>
public static class Util {
	/// <summary>
	/// The rotation in the view plane that turns up by the angle in degrees, clockwise (to the right).
	/// </summary>
	public static Quaternion AngleToQuaternion(float angle) {
		return Quaternion.AngleAxis(angle, Vector3.back);
	}

	public static float DirectionToAngle(Direction direction) {
		return (int)direction * 45;
	}

	public static Quaternion DirectionToQuaternion(Direction direction) {
		return AngleToQuaternion(DirectionToAngle(direction));
	}

	public static Vector3 DirectionToVector(Direction direction) {
		return DirectionToQuaternion(direction) * Vector3.up;
	}

	/// <summary>
	/// Moves the alpha of the material's colour from one value to another over duration game seconds.
	/// </summary>
	public static IEnumerator Fade(Material material, float duration, float from, float to, string colorProperty) {
		var color = material.GetColor(colorProperty);
		var start = GameTime.FixedTime;
		for (var t = 0f; t < 1; t = (GameTime.FixedTime - start) / duration) {
			color.a = Mathf.Lerp(from, to, t);
			material.SetColor(colorProperty, color);
			yield return TickerWait.ForUpdate();
		}
		color.a = to;
		material.SetColor(colorProperty, color);
	}

	public static IEnumerator FadeIn(Material material, float duration, string colorProperty) {
		return Fade(material, duration, 0, 1, colorProperty);
	}

	public static IEnumerator FadeOut(Material material, float duration, string colorProperty) {
		return Fade(material, duration, material.GetColor(colorProperty).a, 0, colorProperty);
	}
}
