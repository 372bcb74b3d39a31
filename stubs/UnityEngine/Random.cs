// Stands in for UnityEngine.Random: a static generator over System.Random.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random rnd = new System.Random();

		/// <summary>
		/// NextDouble stays below 1, so value and the float Range reach their top only through
		/// float rounding, unlike Unity, where both include it.
		/// </summary>
		public static float value => (float)rnd.NextDouble();
		public static float Range(float min, float max) => min + (max - min) * value;
		public static int Range(int min, int max) => min < max ? rnd.Next(min, max) : min == max ? min : min - rnd.Next(0, min - max);

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					var v = insideUnitSphere;
					if (v.sqrMagnitude > 1e-4f) return v.normalized;
				}
			}
		}
	}
}
