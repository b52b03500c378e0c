// Stand-in for UnityEngine.Renderer and its kinds (engine rendering): keep materials, property blocks and settings; draw nothing.
using UnityEngine.Rendering;

namespace UnityEngine {
	public class Renderer : Component {
		Material[] shared;
		MaterialPropertyBlock block = new MaterialPropertyBlock();

		public bool enabled { get; set; } = true;
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

		// Without scene data a renderer starts with one plain material, as a renderer placed in a scene has.
		Material[] Shared {
			get {
				if (shared == null) shared = new[] { new Material((Shader)null) { name = "Default-Material" } };
				return shared;
			}
		}

		public Material sharedMaterial {
			get => Shared.Length > 0 ? Shared[0] : null;
			set {
				Material[] m = Shared.Length > 0 ? (Material[])Shared.Clone() : new Material[1];
				m[0] = value;
				shared = m;
			}
		}
		public Material[] sharedMaterials {
			get => (Material[])Shared.Clone();
			set => shared = (Material[])value.Clone();
		}

		// Asking for material(s) makes this renderer its own copies of the shared ones, once.
		public Material material {
			// Reading material copies every shared material here; Unity copies only the first.
			get { MakeInstances(); return sharedMaterial; }
			set => sharedMaterial = value;
		}
		public Material[] materials {
			get { MakeInstances(); return sharedMaterials; }
			set => sharedMaterials = value;
		}
		void MakeInstances() {
			Material[] m = (Material[])Shared.Clone();
			for (int i = 0; i < m.Length; i++) {
				if (m[i] == null || m[i].owner == this) continue;
				string n = m[i].name;
				m[i] = new Material(m[i]) { name = n.EndsWith(" (Instance)") ? n : n + " (Instance)", owner = this };
			}
			shared = m;
		}

		public void GetPropertyBlock(MaterialPropertyBlock properties) {
			properties.values.Clear();
			foreach (var kv in block.values) properties.values[kv.Key] = kv.Value;
		}
		public void SetPropertyBlock(MaterialPropertyBlock properties) {
			// A null block throws here; in Unity passing null clears the renderer's block.
			block = new MaterialPropertyBlock();
			foreach (var kv in properties.values) block.values[kv.Key] = kv.Value;
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer {
		public Bounds localBounds { get; set; }
	}
	public class SpriteRenderer : Renderer { }
	public class TrailRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }

	public class LineRenderer : Renderer {
		Vector3[] positions = new Vector3[2];
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public int positionCount {
			get => positions.Length;
			set {
				Vector3[] p = new Vector3[value];
				System.Array.Copy(positions, p, System.Math.Min(value, positions.Length));
				positions = p;
			}
		}
		public void SetPosition(int index, Vector3 position) {
			Vector3[] p = (Vector3[])positions.Clone();
			p[index] = position;
			positions = p;
		}
		public void SetPositions(Vector3[] positions) {
			Vector3[] p = (Vector3[])this.positions.Clone();
			System.Array.Copy(positions, p, System.Math.Min(positions.Length, p.Length));
			this.positions = p;
		}
	}
}

namespace UnityEngine.Rendering {
	public enum ShadowCastingMode { On, TwoSided, ShadowsOnly }
}
