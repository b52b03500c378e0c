// Stand-in for UnityEngine.Mesh, MeshFilter and CombineInstance (engine meshes): keep geometry; bounds and combining are computed.
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class Mesh : Object {
		Vector3[] verts = new Vector3[0];
		readonly List<int[]> subMeshes = new List<int[]>();

		public Vector3[] vertices {
			get => (Vector3[])verts.Clone();
			set { verts = (Vector3[])value.Clone(); RecalculateBounds(); }
		}
		public int vertexCount => verts.Length;
		public int subMeshCount => subMeshes.Count;
		public Bounds bounds { get; set; }
		// Kept only: indices here are plain ints, so no format limits a mesh's size.
		public Rendering.IndexFormat indexFormat { get; set; }

		public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
		// Normals, colours and UVs only shade a mesh; nothing is drawn here.
		public void SetNormals(List<Vector3> inNormals) { }
		public void SetColors(List<Color> inColors) { }
		public void SetUVs(int channel, List<Vector2> uvList) { }
		public void SetTriangles(List<int> triangles, int submesh) {
			while (subMeshes.Count <= submesh) subMeshes.Add(new int[0]);
			subMeshes[submesh] = triangles.ToArray();
		}

		public void RecalculateBounds() {
			if (verts.Length == 0) { bounds = default(Bounds); return; }
			Vector3 min = verts[0], max = verts[0];
			foreach (Vector3 v in verts) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
			Bounds b = default(Bounds);
			b.SetMinMax(min, max);
			bounds = b;
		}

		// Merges the chosen submesh of each instance, moved by its matrix, into one submesh.
		public void CombineMeshes(CombineInstance[] combine) {
			List<Vector3> v = new List<Vector3>();
			List<int> t = new List<int>();
			foreach (CombineInstance ci in combine) {
				if (ci.mesh == null) continue;
				int first = v.Count;
				foreach (Vector3 p in ci.mesh.verts) v.Add(ci.transform.MultiplyPoint3x4(p));
				if (ci.subMeshIndex < ci.mesh.subMeshes.Count)
					foreach (int i in ci.mesh.subMeshes[ci.subMeshIndex]) t.Add(first + i);
			}
			verts = v.ToArray();
			subMeshes.Clear();
			subMeshes.Add(t.ToArray());
			RecalculateBounds();
		}
	}

	public struct CombineInstance {
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public sealed class MeshFilter : Component {
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
	}
}

namespace UnityEngine.Rendering {
	public enum IndexFormat { UInt16, UInt32 }
}
