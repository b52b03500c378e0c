// Stand-in for UnityEngine.Vector4 (engine math): a real 4-component vector with the engine's conversions.
namespace UnityEngine {
	public struct Vector4 {
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static implicit operator Vector4(Vector3 v) => new Vector4(v.x, v.y, v.z, 0f);
	}
}
