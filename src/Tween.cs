/// <summary>
/// Easing functions: t is the time since the start, b the start value, c the change, d the duration.
/// </summary>
public static class Tween {
	public static float Linear(float t, float b, float c, float d) {
		return c * t / d + b;
	}

	public static float QuadEaseInOut(float t, float b, float c, float d) {
		t /= d / 2;
		if (t < 1) {
			return c / 2 * t * t + b;
		}
		t--;
		return -c / 2 * (t * (t - 2) - 1) + b;
	}

	public static float CubicEaseIn(float t, float b, float c, float d) {
		t /= d;
		return c * t * t * t + b;
	}

	public static float CubicEaseInOut(float t, float b, float c, float d) {
		t /= d / 2;
		if (t < 1) {
			return c / 2 * t * t * t + b;
		}
		t -= 2;
		return c / 2 * (t * t * t + 2) + b;
	}

	/// <summary>
	/// Eases out from 0 to 1 as t goes from 0 to 1.
	/// </summary>
	public static float CubicEaseOut(float t) {
		t--;
		return t * t * t + 1;
	}
}
