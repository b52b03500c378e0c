// Stand-in for UnityEngine.Rect and RectOffset (engine math): a 2D rectangle and the top and bottom offsets of UI layouts.
namespace UnityEngine {
	public struct Rect {
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public float x { get; set; }
		public float y { get; set; }
		public float width { get; set; }
		public float height { get; set; }

		public override string ToString() => "(x:" + x.ToString("F2") + ", y:" + y.ToString("F2") + ", width:" + width.ToString("F2") + ", height:" + height.ToString("F2") + ")";
	}

	public class RectOffset {
		public int top { get; set; }
		public int bottom { get; set; }
	}
}
