// Stand-in for UnityEngine.SceneManagement (engine scenes): scenes hold nothing; loading one destroys the objects not kept by DontDestroyOnLoad. Loads finish in the next EngineLoop.Step; the host then builds what every scene holds.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement {
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	internal sealed class SceneData {
		internal string name;
		internal bool loaded = true;
	}

	public struct Scene {
		readonly SceneData data;
		internal Scene(SceneData data) { this.data = data; }
		internal SceneData Data => data;

		public string name => data?.name;
	}

	public static class SceneManager {
		// Host API: the scene names of the build, in build-index order. A scene loaded by an unknown name is appended.
		public static List<string> buildScenes = new List<string>();
		// Host API: builds the objects that every scene holds in a scene just loaded as the only one (scenes hold nothing of their own).
		public static System.Action buildSceneObjects;


		static readonly List<SceneData> loaded = new List<SceneData>();
		static SceneData active;
		static readonly List<(string name, LoadSceneMode mode)> pendingLoads = new List<(string, LoadSceneMode)>();
		static readonly List<SceneData> pendingUnloads = new List<SceneData>();
		internal static readonly SceneData dontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };

		// The scene that new objects go to; the first one is the build's first scene.
		internal static SceneData activeScene {
			get {
				if (active == null) {
					active = NewScene(buildScenes.Count > 0 ? buildScenes[0] : "Main");
					loaded.Add(active);
				}
				return active;
			}
		}

		static SceneData NewScene(string name) {
			if (!buildScenes.Contains(name)) buildScenes.Add(name);
			return new SceneData { name = name };
		}

		public static int sceneCount {
			get { _ = activeScene; return loaded.Count; }
		}

		public static Scene GetActiveScene() { return new Scene(activeScene); }

		public static Scene GetSceneAt(int index) {
			_ = activeScene;
			return new Scene(loaded[index]);
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode); }

		public static AsyncOperation LoadSceneAsync(string sceneName) { return Queue(sceneName, LoadSceneMode.Single); }

		public static AsyncOperation UnloadSceneAsync(Scene scene) {
			if (scene.Data == null || !scene.Data.loaded || loaded.Count <= 1) return null;
			pendingUnloads.Add(scene.Data);
			return new AsyncOperation();
		}

		static AsyncOperation Queue(string name, LoadSceneMode mode) {
			pendingLoads.Add((name, mode));
			return new AsyncOperation();
		}

		// Called by EngineLoop.Step: finishes the loads and unloads asked for before this point.
		internal static void ProcessPending() {
			foreach (var u in pendingUnloads.ToArray()) {
				pendingUnloads.Remove(u);
				Unload(u);
			}
			foreach (var l in pendingLoads.ToArray()) {
				pendingLoads.Remove(l);
				SceneData scene = NewScene(l.name);
				if (l.mode == LoadSceneMode.Single) {
					foreach (SceneData s in loaded.ToArray()) Unload(s);
					loaded.Clear();
					active = scene;
				}
				loaded.Add(scene);
				if (l.mode == LoadSceneMode.Single) buildSceneObjects?.Invoke();
			}
		}

		static void Unload(SceneData scene) {
			var roots = new List<GameObject>();
			foreach (GameObject go in GameObject.all.ToArray()) {
				if (!go.destroyed && go.transform.parent == null && go.sceneData == scene) roots.Add(go);
			}
			EngineLoop.DestroyTrees(roots);
			scene.loaded = false;
			loaded.Remove(scene);
			if (active == scene) active = loaded.Count > 0 ? loaded[0] : null;
		}

		internal static void Reset() {
			loaded.Clear();
			active = null;
			pendingLoads.Clear();
			pendingUnloads.Clear();
		}
	}
}
