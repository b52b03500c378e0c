// Stand-in for the engine's player loop, driven by the host one frame at a time: fixed steps, Start, Update, coroutines, LateUpdate, scene loads and end-of-frame Destroy.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public static class EngineLoop {
		public static float frameDeltaTime = 1f / 60f;
		public static bool quitRequested;

		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<(Object obj, double time)> pendingDestroys = new List<(Object, double)>();

		internal static void Register(MonoBehaviour mb) { behaviours.Add(mb); }

		public static void Step(int frames) {
			for (int i = 0; i < frames; i++) Step();
		}

		public static void RunFor(float seconds) {
			double end = Time.unscaledTimeD + seconds - 1e-6;
			while (Time.unscaledTimeD < end) Step();
		}

		public static void Step() {
			Input.BeginFrame();
			float dt = frameDeltaTime;
			Time.frameCount++;
			Time.unscaledDeltaTime = dt;
			Time.unscaledTimeD += dt;
			Time.frameDelta = dt * Time.timeScale;
			Time.timeAsDouble += Time.frameDelta;

			// Unlike Unity, the catch-up has no cap from a maximum frame time: every fixed step
			// due by the scaled time runs. For example, a 0.1 s frame with a 0.02 s step runs five
			// steps, at 0.02, 0.04, 0.06, 0.08 and 0.10.
			while (Time.fixedDeltaTime > 0f && Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeAsDouble + 1e-6) {
				Time.fixedTimeD += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				try {
					RunPendingStarts();
					CallAll(b => b.fixedUpdateCall);
					try { Physics.Simulate(Time.fixedDeltaTime); } catch (Exception e) { Messages.Report(e); }
				} finally {
					Time.inFixedStep = false;
				}
			}

			RunPendingStarts();
			CallAll(b => b.updateCall);
			Coroutine.Run();
			CallAll(b => b.lateUpdateCall);
			SceneManager.ProcessPending();
			ProcessDestroys();
		}

		// Start runs once, before the first FixedUpdate or Update of a behaviour that is enabled on an active object.
		static void RunPendingStarts() {
			for (int i = 0; i < behaviours.Count; i++) {
				MonoBehaviour b = behaviours[i];
				if (b.started || !b.enableCalled || b.destroyed) continue;
				b.started = true;
				Messages.CallMessage(b, "Start");
			}
		}

		static void CallAll(Func<MonoBehaviour, Action> pick) {
			int n = behaviours.Count;
			for (int i = 0; i < n; i++) {
				MonoBehaviour b = behaviours[i];
				if (b.destroyed || !b.started || !b.enableCalled) continue;
				if (!b.callsResolved) {
					b.callsResolved = true;
					b.updateCall = Messages.Delegate(b, "Update");
					b.fixedUpdateCall = Messages.Delegate(b, "FixedUpdate");
					b.lateUpdateCall = Messages.Delegate(b, "LateUpdate");
				}
				Action call = pick(b);
				if (call == null) continue;
				try { call(); } catch (Exception e) { Messages.Report(e); }
			}
		}

		internal static void ScheduleDestroy(Object obj, float t) {
			pendingDestroys.Add((obj, Time.timeAsDouble + t));
		}

		static void ProcessDestroys() {
			for (int round = 0; round < 10; round++) {
				var due = new List<Object>();
				pendingDestroys.RemoveAll(p => {
					if (p.obj.destroyed) return true;
					if (p.time > Time.timeAsDouble + 1e-6) return false;
					due.Add(p.obj);
					return true;
				});
				if (due.Count == 0) break;
				foreach (Object o in due) DestroyNow(o);
			}
			GameObject.all.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		internal static void DestroyNow(Object obj) {
			if (obj is null || obj.destroyed) return;
			switch (obj) {
				case GameObject go:
					DestroyTrees(new[] { go });
					break;
				case Transform _:
					Debug.LogError("Destroy: a Transform goes only with its game object.");
					break;
				case Component c:
					if (c is MonoBehaviour mb) {
						if (mb.enableCalled) { mb.enableCalled = false; Messages.CallMessage(mb, "OnDisable"); }
						if (mb.awoken) Messages.CallMessage(mb, "OnDestroy");
						Coroutine.StopAll(mb);
					}
					c.destroyed = true;
					if (c.owner != null) RemoveRef(c.owner.components, c);
					break;
				default:
					obj.destroyed = true;
					break;
			}
		}

		// Destroys game objects with their children: OnDisable on all of them, then OnDestroy, then they become null-like.
		internal static void DestroyTrees(IEnumerable<GameObject> roots) {
			var tree = new List<GameObject>();
			foreach (GameObject root in roots) {
				if (!root.destroyed && !root.dying) Collect(root, tree);
			}
			foreach (GameObject g in tree) g.dying = true;
			foreach (GameObject g in tree) {
				foreach (Component c in g.components.ToArray()) {
					if (c is MonoBehaviour mb && mb.enableCalled) { mb.enableCalled = false; Messages.CallMessage(mb, "OnDisable"); }
				}
			}
			foreach (GameObject g in tree) {
				foreach (Component c in g.components.ToArray()) {
					if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Messages.CallMessage(mb, "OnDestroy");
				}
			}
			foreach (GameObject g in tree) {
				Transform p = g.transform.parentTransform;
				if (p != null && !p.gameObject.dying) RemoveRef(p.children, g.transform);
				foreach (Component c in g.components) {
					c.destroyed = true;
					if (c is MonoBehaviour mb) Coroutine.StopAll(mb);
				}
				g.destroyed = true;
			}
		}

		// Removes by reference: Object's == treats destroyed objects as equal.
		internal static void RemoveRef<T>(List<T> list, T item) where T : class {
			int i = list.FindIndex(x => ReferenceEquals(x, item));
			if (i >= 0) list.RemoveAt(i);
		}

		static void Collect(GameObject go, List<GameObject> into) {
			into.Add(go);
			foreach (Transform child in go.transform.children) Collect(child.gameObject, into);
		}

		// For tests: destroys every object at once and starts again from a clean engine.
		public static void Reset() {
			Coroutine.StopEverything();
			var roots = new List<GameObject>();
			foreach (GameObject g in GameObject.all.ToArray()) {
				if (!g.destroyed && g.transform.parentTransform == null) roots.Add(g);
			}
			DestroyTrees(roots);
			Coroutine.StopEverything();
			GameObject.all.Clear();
			behaviours.Clear();
			pendingDestroys.Clear();
			lock (Object.assets) {
				foreach (var w in Object.assets) {
					if (w.TryGetTarget(out Object o)) o.destroyed = true;
				}
				Object.assets.Clear();
			}
			Time.Reset();
			SceneManager.Reset();
			PlayerPrefs.Unload();
			Input.ResetAll();
			quitRequested = false;
		}

		// Sends OnApplicationQuit to every live MonoBehaviour.
		public static void Quit() {
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (!b.destroyed) Messages.CallMessage(b, "OnApplicationQuit");
			}
		}
	}
}
