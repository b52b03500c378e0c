// Stand-in for UnityEngine.Application: a playing, non-editor player; Quit asks the host's loop to stop; persistentDataPath is GAME_DATA_PATH or a folder under the temp folder.
using System;
using System.IO;

namespace UnityEngine {
	public static class Application {
		static string dataPath;

		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static string version { get; set; } = "1.0";

		public static string persistentDataPath {
			get {
				if (dataPath == null) {
					string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
					dataPath = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "GameData") : env;
					Directory.CreateDirectory(dataPath);
				}
				return dataPath;
			}
		}

		public static void Quit() { EngineLoop.quitRequested = true; }
	}
}
