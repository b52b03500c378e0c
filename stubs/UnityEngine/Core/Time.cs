// Stand-in for UnityEngine.Time (engine clock): advanced by EngineLoop.Step, scaled by timeScale; inside FixedUpdate deltaTime and time are the fixed step's.
namespace UnityEngine {
	public static class Time {
		internal static double timeAsDouble, unscaledTimeD, fixedTimeD;
		internal static float frameDelta;
		internal static bool inFixedStep;
		static float scale = 1f;

		public static float time => (float)(inFixedStep ? fixedTimeD : timeAsDouble);
		public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime => (float)fixedTimeD;
		public static float unscaledDeltaTime { get; internal set; }
		/// <summary>
		/// Unity reads the real clock here; this stub returns the stored unscaled time, which moves
		/// only as the loop steps.
		/// </summary>
		public static float realtimeSinceStartup => (float)unscaledTimeD;
		public static int frameCount { get; internal set; }

		public static float timeScale {
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		internal static void Reset() {
			timeAsDouble = unscaledTimeD = fixedTimeD = 0;
			frameDelta = unscaledDeltaTime = 0f;
			inFixedStep = false;
			scale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}
}
