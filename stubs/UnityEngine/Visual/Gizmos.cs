// Stand-in for UnityEngine.Gizmos, GUI, GUIStyle, GUIStyleState and TextAnchor (editor drawing and immediate-mode GUI): keep settings; draw nothing.
namespace UnityEngine {
	public static class Gizmos {
		public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale) { }
		public static void DrawWireMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale) { }
	}

	public static class GUI {
		public static void Label(Rect position, string text, GUIStyle style) { }
	}

	public class GUIStyle {
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public class GUIStyleState {
		public Color textColor { get; set; }
	}

	/// <summary>
	/// Only LowerLeft exists, as value 0, so a new GUIStyle reads LowerLeft; Unity has nine
	/// anchors, with UpperLeft as 0.
	/// </summary>
	public enum TextAnchor { LowerLeft }
}
