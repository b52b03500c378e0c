// Stand-in for UnityEngine.Transform and RectTransform (engine object model): parent/children and local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		internal void CopyFrom(Transform other) {
			localPos = other.localPos;
			localRot = other.localRot;
			localScl = other.localScl;
			parentTransform = other.parentTransform;
			children.AddRange(other.children);
			foreach (Transform c in children) c.parentTransform = this;
			if (parentTransform != null) parentTransform.children[parentTransform.children.FindIndex(x => ReferenceEquals(x, other))] = this;
		}

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = Quaternion.Normalize(value); } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }

		public Vector3 position {
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		/// <summary>
		/// This is the plain product of the scales along the chain. Unity derives lossyScale from
		/// the world matrix, so the two differ under rotated parents with non-uniform scale.
		/// </summary>
		public Vector3 lossyScale => parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl);

		public Vector3 forward {
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right {
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 up {
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Matrix4x4 localToWorldMatrix {
			get {
				Matrix4x4 local = Matrix4x4.TRS(localPos, localRot, localScl);
				return parentTransform == null ? local : parentTransform.localToWorldMatrix * local;
			}
		}

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 v = localPos + localRot * Vector3.Scale(localScl, p);
			return parentTransform == null ? v : parentTransform.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p) {
			if (parentTransform != null) p = parentTransform.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRot) * (p - localPos);
			return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void LookAt(Transform target) { if (target != null) LookAt(target.position, Vector3.up); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, worldUp);
		}

		public Transform parent {
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public Transform root {
			get {
				Transform t = this;
				while (t.parentTransform != null) t = t.parentTransform;
				return t;
			}
		}

		public int childCount => children.Count;

		public Transform GetChild(int index) { return children[index]; }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays) {
			if (p == parentTransform) return;
			for (Transform t = p; t != null; t = t.parentTransform) {
				if (t == this) return;
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scl = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			if (parentTransform != null) {
				EngineLoop.RemoveRef(parentTransform.children, this);
				if (p == null) gameObject.sceneData = parentTransform.root.gameObject.sceneData;
			}
			parentTransform = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScl = new Vector3(Div(scl.x, ps.x), Div(scl.y, ps.y), Div(scl.z, ps.z));
			}
			if (wasActive != gameObject.activeInHierarchy) gameObject.RefreshTree();
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	public sealed class RectTransform : Transform {
		Vector2 size;
		Vector2 pivotPoint = new Vector2(0.5f, 0.5f);

		// The anchored position is kept as the local position's x and y (anchors at the parent's pivot).
		public Vector2 anchoredPosition {
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Vector2 sizeDelta { get { return size; } set { size = value; } }
		public Vector2 pivot { get { return pivotPoint; } set { pivotPoint = value; } }

		/// <summary>
		/// The size is sizeDelta alone, as Unity gives when both anchors sit at one point. No share
		/// of the parent's size is added as anchors spread apart.
		/// </summary>
		public Rect rect => new Rect(-pivotPoint.x * size.x, -pivotPoint.y * size.y, size.x, size.y);

		/// <summary>
		/// Unity measures offsetMin and offsetMax from the anchors. Here they are measured from the
		/// anchored position and pivot, so they match Unity only with both anchors at the parent's
		/// pivot.
		/// </summary>
		public Vector2 offsetMin {
			get { return anchoredPosition - new Vector2(size.x * pivotPoint.x, size.y * pivotPoint.y); }
			set {
				Vector2 max = offsetMax;
				size = max - value;
				anchoredPosition = value + new Vector2(size.x * pivotPoint.x, size.y * pivotPoint.y);
			}
		}

		public Vector2 offsetMax {
			get { return anchoredPosition + new Vector2(size.x * (1f - pivotPoint.x), size.y * (1f - pivotPoint.y)); }
			set {
				Vector2 min = offsetMin;
				size = value - min;
				anchoredPosition = min + new Vector2(size.x * pivotPoint.x, size.y * pivotPoint.y);
			}
		}
	}
}
