// Stand-in for UnityEngine.Matrix4x4 (engine math): a real 4x4 transform matrix (column vectors, mRowCol fields).
namespace UnityEngine {
	public struct Matrix4x4 {
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3) {
			m00 = column0.x; m10 = column0.y; m20 = column0.z; m30 = column0.w;
			m01 = column1.x; m11 = column1.y; m21 = column1.z; m31 = column1.w;
			m02 = column2.x; m12 = column2.y; m22 = column2.z; m32 = column2.w;
			m03 = column3.x; m13 = column3.y; m23 = column3.z; m33 = column3.w;
		}

		public static Matrix4x4 identity => new Matrix4x4(new Vector4(1f, 0f, 0f, 0f), new Vector4(0f, 1f, 0f, 0f), new Vector4(0f, 0f, 1f, 0f), new Vector4(0f, 0f, 0f, 1f));

		public static Matrix4x4 Translate(Vector3 vector) {
			Matrix4x4 m = identity;
			m.m03 = vector.x; m.m13 = vector.y; m.m23 = vector.z;
			return m;
		}
		public static Matrix4x4 Scale(Vector3 vector) {
			Matrix4x4 m = identity;
			m.m00 = vector.x; m.m11 = vector.y; m.m22 = vector.z;
			return m;
		}
		public static Matrix4x4 Rotate(Quaternion q) {
			Vector3 r = q * Vector3.right, u = q * Vector3.up, f = q * Vector3.forward;
			return new Matrix4x4(new Vector4(r.x, r.y, r.z, 0f), new Vector4(u.x, u.y, u.z, 0f), new Vector4(f.x, f.y, f.z, 0f), new Vector4(0f, 0f, 0f, 1f));
		}
		// Translation * Rotation * Scale.
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) => Translate(pos) * Rotate(q) * Scale(s);

		public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(
			m00 * p.x + m01 * p.y + m02 * p.z + m03,
			m10 * p.x + m11 * p.y + m12 * p.z + m13,
			m20 * p.x + m21 * p.y + m22 * p.z + m23);

		// a applied to each column of b.
		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) => new Matrix4x4(
			a.Times(b.m00, b.m10, b.m20, b.m30), a.Times(b.m01, b.m11, b.m21, b.m31),
			a.Times(b.m02, b.m12, b.m22, b.m32), a.Times(b.m03, b.m13, b.m23, b.m33));

		Vector4 Times(float x, float y, float z, float w) => new Vector4(
			m00 * x + m01 * y + m02 * z + m03 * w,
			m10 * x + m11 * y + m12 * z + m13 * w,
			m20 * x + m21 * y + m22 * z + m23 * w,
			m30 * x + m31 * y + m32 * z + m33 * w);
	}
}
