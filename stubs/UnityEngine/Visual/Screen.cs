// Stand-in for UnityEngine.Screen, Resolution, Cursor, ScreenCapture, QualitySettings and RenderSettings (engine display settings): keep what is set; no window. The screen size and display modes are data the host's display would give; the values here are our own.
namespace UnityEngine {
	public static class Screen {
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; } = true;
		public static Resolution currentResolution { get; private set; } = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

		// A few common display modes, smallest first.
		public static Resolution[] resolutions => new[] {
			new Resolution { width = 1280, height = 720, refreshRate = 60 },
			new Resolution { width = 1366, height = 768, refreshRate = 60 },
			new Resolution { width = 1600, height = 900, refreshRate = 60 },
			new Resolution { width = 1920, height = 1080, refreshRate = 60 },
			new Resolution { width = 2560, height = 1440, refreshRate = 60 },
		};

		public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen, 0);
		// A refresh rate of 0 keeps the current one.
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) {
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
			currentResolution = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate > 0 ? preferredRefreshRate : currentResolution.refreshRate };
		}
	}

	[System.Serializable]
	public struct Resolution {
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public enum CursorLockMode { Confined }

	public static class Cursor {
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
	}

	public static class ScreenCapture {
		// Nothing is rendered, so there is no picture to write.
		public static void CaptureScreenshot(string filename) { }
	}

	public static class QualitySettings {
		public static int vSyncCount { get; set; } = 1;
	}

	public static class RenderSettings {
		public static Color ambientLight { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
	}
}
