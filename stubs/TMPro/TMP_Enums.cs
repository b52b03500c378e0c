// Stand-in for TMPro.TextAlignmentOptions and TMPro.TMP_VertexDataUpdateFlags (the values the game uses).
namespace TMPro {
	public enum TextAlignmentOptions {
		Right,
		BottomRight
	}

	public enum TMP_VertexDataUpdateFlags {
		Vertices,
		Colors32
	}
}
