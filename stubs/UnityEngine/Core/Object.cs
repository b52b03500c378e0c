// Stand-in for UnityEngine.Object (engine object model): null-like when destroyed, Instantiate copies the object tree, Destroy at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		static int nextInstanceID, pruneAt = 1024;
		// Objects that are neither GameObjects nor components (materials, meshes...), held weakly.
		internal static readonly List<WeakReference<Object>> assets = new List<WeakReference<Object>>();

		internal readonly int instanceID;
		internal bool destroyed;
		string objName = "";

		public Object() {
			instanceID = ++nextInstanceID;
			if (!(this is GameObject) && !(this is Component)) {
				lock (assets) {
					if (assets.Count >= pruneAt) {
						assets.RemoveAll(w => !w.TryGetTarget(out Object o) || o.destroyed);
						pruneAt = Math.Max(1024, assets.Count * 2);
					}
					assets.Add(new WeakReference<Object>(this));
				}
			}
		}

		public virtual string name {
			get { return objName; }
			set { objName = value ?? ""; }
		}

		public HideFlags hideFlags { get; set; }

		public static implicit operator bool(Object o) { return o is not null && !o.destroyed; }

		public static bool operator ==(Object a, Object b) {
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other) {
			if (other is Object o) return this == o;
			return other == null && destroyed;
		}

		public override int GetHashCode() { return instanceID; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static T Instantiate<T>(T original) where T : Object {
			return (T)ObjectCloner.Clone(original, null, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object {
			return (T)ObjectCloner.Clone(original, parent, false, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			return (T)ObjectCloner.Clone(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
			return (T)ObjectCloner.Clone(original, parent, true, position, rotation);
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t) {
			if (!obj) return;
			EngineLoop.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) {
			if (!obj) return;
			EngineLoop.DestroyNow(obj);
		}

		/// <summary>
		/// On a child this stub marks the whole root tree as kept, while Unity acts only on root
		/// objects and logs a warning for a child.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (!go) return;
			go.transform.root.gameObject.sceneData = SceneManagement.SceneManager.dontDestroyScene;
		}

		/// <summary>
		/// Unlike Unity, whose FindObjectsOfType leaves out assets, this stub also returns live
		/// non-scene objects such as meshes or materials when T is Object or another type that is
		/// neither GameObject nor a component.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Object {
			return FindLive<T>(false).ToArray();
		}

		// Live objects of a type: game objects and their components (only active ones unless includeInactive), then other objects.
		internal static List<T> FindLive<T>(bool includeInactive) where T : Object {
			var list = new List<T>();
			foreach (GameObject go in GameObject.all.ToArray()) {
				if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
				if (go is T g) list.Add(g);
				foreach (Component c in go.components) {
					if (c is T t && !c.destroyed) list.Add(t);
				}
			}
			if (typeof(T) == typeof(GameObject) || typeof(Component).IsAssignableFrom(typeof(T))) return list;
			lock (assets) {
				assets.RemoveAll(w => !w.TryGetTarget(out Object o) || o.destroyed);
				foreach (var w in assets) {
					if (w.TryGetTarget(out Object o) && o is T t) list.Add(t);
				}
			}
			return list;
		}
	}
}
