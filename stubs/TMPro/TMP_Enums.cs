// Stand-in for TMPro.TextAlignmentOptions and TMPro.TMP_VertexDataUpdateFlags (the values the game uses, with the plug-in's numbers).
using System;

namespace TMPro {
	public enum TextAlignmentOptions {
		TopLeft = 257,
		Right = 516,
		BottomRight = 1028
	}

	[Flags]
	public enum TMP_VertexDataUpdateFlags {
		Vertices = 1,
		Colors32 = 16
	}
}
