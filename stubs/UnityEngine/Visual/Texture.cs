// Stand-in for UnityEngine.Texture, RenderTexture, Sprite and Graphics (engine images): keep sizes; nothing is drawn or copied.
namespace UnityEngine {
	public class Texture : Object {
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class RenderTexture : Texture {
		public RenderTexture(int width, int height, int depth) {
			this.width = width;
			this.height = height;
		}
		public void Release() { }
	}

	public sealed class Sprite : Object { }

	public static class Graphics {
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}
}
