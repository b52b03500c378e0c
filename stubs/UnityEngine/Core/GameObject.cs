// Stand-in for UnityEngine.GameObject (engine object model): components, active state with Awake/OnEnable/OnDisable, tags, layers, Find and SendMessage.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public sealed class GameObject : Object {
		// Every live game object, in creation order.
		internal static readonly List<GameObject> all = new List<GameObject>();

		internal readonly List<Component> components = new List<Component>();
		internal SceneData sceneData;
		internal bool dying;
		bool active = true;

		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool isStatic { get; set; }

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool withTransform) {
			this.name = name;
			sceneData = SceneManager.activeScene;
			all.Add(this);
			if (withTransform) Attach(new Transform());
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;

		public bool activeSelf => active;

		public bool activeInHierarchy {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					if (!t.gameObject.active) return false;
				}
				return !destroyed;
			}
		}

		public void SetActive(bool value) {
			if (active == value || destroyed) return;
			active = value;
			RefreshTree();
		}

		internal void SetActiveSilently(bool value) { active = value; }

		// Sends Awake/OnEnable/OnDisable to the behaviours of this object and its children whose state changed.
		internal void RefreshTree() {
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour mb && !mb.destroyed) mb.RefreshState();
			}
			Transform t = transform;
			foreach (Transform child in t.children.ToArray()) {
				if (!child.destroyed && child.parentTransform == t) child.gameObject.RefreshTree();
			}
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		// Adds a component object to this game object without any message.
		internal void Attach(Component c) {
			c.owner = this;
			if (c is Transform && components.Count > 0 && components[0] is Transform old) {
				((Transform)c).CopyFrom(old);
				components[0] = c;
				old.destroyed = true;
			} else {
				components.Add(c);
			}
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType) {
			// Unity refuses a second Transform and returns null; this stub hands back the existing
			// one instead.
			if (componentType == typeof(Transform) || (componentType == typeof(RectTransform) && transform is RectTransform)) return transform;
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true)) {
				Type need = req.type;
				if (need != null && !need.IsAbstract && need != typeof(Collider) && GetComponent(need) == null) AddComponent(need);
			}
			var c = (Component)Activator.CreateInstance(componentType, true);
			SerializedDefaults.Fill(c);
			Attach(c);
			if (c is MonoBehaviour mb) {
				EngineLoop.Register(mb);
				mb.RefreshState();
			}
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components) {
				if (c is T t && !c.destroyed) return t;
			}
			return default;
		}

		public Component GetComponent(Type type) {
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			}
			return null;
		}

		public Component GetComponent(string type) {
			foreach (Component c in components) {
				if ((c.GetType().Name == type || c.GetType().FullName == type) && !c.destroyed) return c;
			}
			return null;
		}

		public T[] GetComponents<T>() {
			var list = new List<T>();
			foreach (Component c in components) {
				if (c is T t && !c.destroyed) list.Add(t);
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		// The object itself is always searched; includeInactive decides only which children are.
		public T GetComponentInChildren<T>(bool includeInactive) {
			// Unity's docs return a component only from an active object, so an inactive object
			// with includeInactive false gives null there, while this stub still searches it.
			T found = GetComponent<T>();
			if (found != null) return found;
			foreach (Transform child in transform.children) {
				if (!includeInactive && !child.gameObject.activeInHierarchy) continue;
				found = child.gameObject.GetComponentInChildren<T>(includeInactive);
				if (found != null) return found;
			}
			return default;
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			var list = new List<T>();
			CollectInChildren(list, includeInactive);
			return list.ToArray();
		}

		void CollectInChildren<T>(List<T> list, bool includeInactive) {
			// This object's own components are always added, even when it is inactive and
			// includeInactive is false; Unity leaves them out in that case.
			list.AddRange(GetComponents<T>());
			foreach (Transform child in transform.children) {
				if (includeInactive || child.gameObject.activeInHierarchy) child.gameObject.CollectInChildren(list, includeInactive);
			}
		}

		public T GetComponentInParent<T>() {
			for (Transform t = transform; t != null; t = t.parent) {
				if (!t.gameObject.activeInHierarchy) continue;
				T found = t.gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default;
		}

		// Finds an active game object by name, or by a path of names separated by '/'.
		public static GameObject Find(string name) {
			if (string.IsNullOrEmpty(name)) return null;
			bool fromRoot = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in all.ToArray()) {
				if (go.destroyed || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				Transform t = go.transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0 && match; i--) {
					t = t.parent;
					match = t != null && t.name == parts[i];
				}
				if (match && (!fromRoot || t.parent == null)) return go;
			}
			return null;
		}

		public void SendMessage(string methodName) { Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, null, false, options); }
		public void SendMessage(string methodName, object value) { Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Messages.Send(this, methodName, value, true, options); }
	}
}
