// Stand-in for the A* Pathfinding Project (Seeker, paths, modifiers, navmesh cuts): there is no graph, so a path is the straight segment from start to end, delivered at once through the callback.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding {
	public delegate void OnPathDelegate(Path p);

	public abstract class Path {
		public List<Vector3> vectorPath = new List<Vector3>();
		public OnPathDelegate callback;
		public string errorLog = "";

		public bool error { get; private set; }

		// Fills vectorPath; without a graph nothing but the given points can be walked.
		internal abstract void Calculate();

		internal void FailWithError(string msg) {
			error = true;
			errorLog += msg;
		}

		public float GetTotalLength() {
			float total = 0f;
			for (int i = 1; i < vectorPath.Count; i++) total += Vector3.Distance(vectorPath[i - 1], vectorPath[i]);
			return total;
		}
	}

	public class ABPath : Path {
		public Vector3 startPoint;
		public Vector3 endPoint;

		public static ABPath Construct(Vector3 start, Vector3 end, OnPathDelegate callback = null) {
			return new ABPath { startPoint = start, endPoint = end, callback = callback };
		}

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
			return StartPath(ABPath.Construct(start, end), callback);
		}

		public Path StartPath(Path p, OnPathDelegate callback = null) {
			if (callback != null) p.callback = callback;
			p.Calculate();
			if (!p.error && p.vectorPath.Count == 0) p.FailWithError("Path has no points");
			p.callback?.Invoke(p);
			return p;
		}
	}

	public abstract class MonoModifier : MonoBehaviour {
	}

	// Would shorten paths by raycasting past corners; a straight segment has none.
	public class RaycastModifier : MonoModifier {
		public bool useRaycasting = true;
		public bool useGraphRaycasting = false;
	}

	public class NavmeshCut : MonoBehaviour {
	}
}
