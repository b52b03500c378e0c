// Stand-in for UnityEngine.Ray (engine math): an origin and a unit direction.
namespace UnityEngine {
	public struct Ray {
		Vector3 start;
		Vector3 dir;

		public Ray(Vector3 origin, Vector3 direction) { start = origin; dir = direction.normalized; }

		public Vector3 origin { get { return start; } set { start = value; } }
		public Vector3 direction { get { return dir; } set { dir = value.normalized; } }

		public Vector3 GetPoint(float distance) => start + dir * distance;
		public override string ToString() => "Origin: " + start + ", Dir: " + dir;
	}
}
