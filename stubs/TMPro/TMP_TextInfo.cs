// Stand-in for TMPro.TMP_TextInfo, TMP_CharacterInfo and TMP_MeshInfo: the layout that TMP_Text.ForceMeshUpdate fills in.
using UnityEngine;

namespace TMPro {
	public class TMP_TextInfo {
		public int characterCount;
		public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
		public TMP_MeshInfo[] meshInfo = { new TMP_MeshInfo { vertices = new Vector3[0], colors32 = new Color32[0] } };
	}

	public struct TMP_CharacterInfo {
		public bool isVisible;
		public int materialReferenceIndex;
		public int vertexIndex;
	}

	public struct TMP_MeshInfo {
		public Vector3[] vertices;
		public Color32[] colors32;
	}
}
