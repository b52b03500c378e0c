// Stand-in for UnityEngine.UI.Image: keeps its sprite; nothing is drawn.
namespace UnityEngine.UI {
	public class Image : Graphic {
		public Sprite sprite { get; set; }
	}
}
