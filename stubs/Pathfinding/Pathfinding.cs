// Stand-in for the A* Pathfinding Project (Seeker, paths, modifiers, navmesh cuts): there is no graph, so a path is the straight segment from start to end, delivered at once through the callback.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding {
	public delegate void OnPathDelegate(Path p);

	public abstract class Path {
		public List<Vector3> vectorPath = new List<Vector3>();

		public bool error { get; internal set; }

		// Fills vectorPath; without a graph nothing but the given points can be walked.
		internal abstract void Calculate();

		public float GetTotalLength() {
			float total = 0f;
			for (int i = 1; i < vectorPath.Count; i++) total += Vector3.Distance(vectorPath[i - 1], vectorPath[i]);
			return total;
		}
	}

	public class ABPath : Path {
		public Vector3 startPoint;
		public Vector3 endPoint;

		internal override void Calculate() {
			// A path handed over already walked keeps its points.
			if (vectorPath.Count > 0) return;
			vectorPath.Add(startPoint);
			vectorPath.Add(endPoint);
		}
	}

	public class FleePath : ABPath {
	}

	public class Seeker : MonoBehaviour {
		public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback = null) {
			return StartPath(new ABPath { startPoint = start, endPoint = end }, callback);
		}

		public Path StartPath(Path p, OnPathDelegate callback = null) {
			p.Calculate();
			if (p.vectorPath.Count == 0) p.error = true;
			callback?.Invoke(p);
			return p;
		}
	}

	// Would shorten paths by raycasting past corners; a straight segment has none.
	public class RaycastModifier : MonoBehaviour {
		public bool useRaycasting;
		public bool useGraphRaycasting;
	}

	public class NavmeshCut : MonoBehaviour {
	}
}
