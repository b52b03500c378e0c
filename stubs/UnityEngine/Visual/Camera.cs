// Stand-in for UnityEngine.Camera and Canvas (engine views): keep settings; points are projected by a plain pinhole camera; nothing is drawn.
namespace UnityEngine {
	public sealed class Camera : Behaviour {
		const float nearClip = 0.3f;

		public float fieldOfView { get; set; } = 60f;
		public float orthographicSize { get; set; } = 5f;
		public Color backgroundColor { get; set; }
		public RenderTexture targetTexture { get; set; }
		public bool clearStencilAfterLightingPass { get; set; }

		// The first enabled camera tagged MainCamera, else the first enabled camera.
		public static Camera main {
			get {
				Camera first = null;
				foreach (Camera c in FindObjectsOfType<Camera>()) {
					if (!c.enabled) continue;
					if (c.CompareTag("MainCamera")) return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		float PixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
		float PixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
		float TanHalfFov => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

		// Screen x, y in pixels (origin lower left); z is the distance along the view direction.
		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = local.z * TanHalfFov, w = h * PixelWidth / PixelHeight;
			return new Vector3((local.x / w * 0.5f + 0.5f) * PixelWidth, (local.y / h * 0.5f + 0.5f) * PixelHeight, local.z);
		}

		// Direction through a screen point at view distance 1, in camera space.
		Vector3 ViewDirection(Vector3 screen) {
			float t = TanHalfFov;
			return new Vector3((screen.x / PixelWidth * 2f - 1f) * t * PixelWidth / PixelHeight, (screen.y / PixelHeight * 2f - 1f) * t, 1f);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) =>
			transform.position + transform.rotation * (ViewDirection(position) * position.z);

		public Ray ScreenPointToRay(Vector3 position) {
			Vector3 dir = transform.rotation * ViewDirection(position);
			return new Ray(transform.position + dir * nearClip, dir);
		}

		public void Render() { }
	}

	public sealed class Canvas : Behaviour { }
}
