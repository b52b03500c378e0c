// Stand-in for TMPro.TMP_FontAsset and TMPro.TMP_SpriteAsset: asset objects that are only handed around; they hold no glyphs or sprites.
using UnityEngine;

namespace TMPro {
	public class TMP_FontAsset : ScriptableObject {
	}

	public class TMP_SpriteAsset : ScriptableObject {
	}
}
