// Stands in for UnityEngine.Matrix4x4: column-vector 4x4 matrices (identity, Scale and the product).
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	[StructLayout(LayoutKind.Sequential)]
	public struct Matrix4x4
	{
		// Column-major, as Unity stores them: index = row + column * 4.
		public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;

		public float this[int index]
		{
			get { if ((uint)index > 15) throw new IndexOutOfRangeException(); return Unsafe.Add(ref m00, index); }
			set { if ((uint)index > 15) throw new IndexOutOfRangeException(); Unsafe.Add(ref m00, index) = value; }
		}
		public float this[int row, int column] { get => this[row + column * 4]; set => this[row + column * 4] = value; }

		public static Matrix4x4 identity => new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };

		public static Matrix4x4 Scale(Vector3 s) => new Matrix4x4 { m00 = s.x, m11 = s.y, m22 = s.z, m33 = 1f };

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			var m = new Matrix4x4();
			for (int r = 0; r < 4; r++)
				for (int c = 0; c < 4; c++)
					m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
			return m;
		}
	}
}
