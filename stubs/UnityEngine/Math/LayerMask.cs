// Stand-in for UnityEngine.LayerMask (engine layers): a bit mask of the 32 layers, named by the fixed table below.
using System;

namespace UnityEngine {
	[Serializable]
	public struct LayerMask {
		// The engine's own layers and the ones the game names in code; other slots are free.
		public static readonly string[] layerNames = {
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"World", "Enemy", "Corpses", "EnemyBlocker", "PlayerBullets", "Hookshot", "NoArrows", "",
			"Player", "", "", "", "", "", "", "",
			"", "", "", "", "", "", "", ""
		};

		int bits;

		public static implicit operator int(LayerMask mask) => mask.bits;
		public static implicit operator LayerMask(int intVal) => new LayerMask { bits = intVal };

		public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? layerNames[layer] : "";

		// -1 for a name with no layer.
		public static int NameToLayer(string layerName) {
			if (string.IsNullOrEmpty(layerName)) return -1;
			return Array.IndexOf(layerNames, layerName);
		}

		public static int GetMask(params string[] layerNames) {
			if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
			int mask = 0;
			foreach (string name in layerNames) {
				int layer = NameToLayer(name);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
