// Stand-in for the engine's Instantiate: copies a game object tree with every component and its fields by reflection, pointing references inside the tree at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	internal sealed class ObjectCloner {
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly object Skip = new object();

		// Source object (game object, component, or copied plain object) -> its copy.
		readonly Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);

		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation) {
			if (!original) throw new ArgumentException("Instantiate: the original is null or destroyed.");
			GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceGo == null) return CloneAsset(original);

			var cloner = new ObjectCloner();
			var sources = new List<GameObject>();
			cloner.CreateTree(sourceGo, null, sources);
			var copy = (GameObject)cloner.map[sourceGo];
			copy.name = sourceGo.name + "(Clone)";
			foreach (GameObject src in sources) {
				foreach (Component c in src.components) {
					if (!c.destroyed) cloner.CopyFields(c, cloner.map[c]);
				}
			}

			Transform t = copy.transform, st = sourceGo.transform;
			if (position.HasValue) {
				t.position = position.Value;
				t.rotation = rotation.Value;
			} else if (parent != null && worldSpace) {
				t.position = st.position;
				t.rotation = st.rotation;
			}
			if (parent != null) t.SetParent(parent, position.HasValue || worldSpace);

			foreach (GameObject src in sources) {
				foreach (Component c in src.components) {
					if (cloner.map.TryGetValue(c, out object cc) && cc is MonoBehaviour mb) EngineLoop.Register(mb);
				}
			}
			copy.RefreshTree();
			return original is GameObject ? copy : (Object)cloner.map[original];
		}

		static Object CloneAsset(Object original) {
			Object copy;
			// An asset with a copy constructor (Material) is copied by it, collections included.
			ConstructorInfo own = original.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { original.GetType() }, null);
			if (own != null) {
				copy = (Object)own.Invoke(new object[] { original });
				copy.name = original.name + "(Clone)";
				return copy;
			}
			try {
				copy = (Object)Activator.CreateInstance(original.GetType(), true);
			} catch (MissingMethodException) {
				copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
			}
			new ObjectCloner().CopyFields(original, copy);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		void CreateTree(GameObject src, Transform parent, List<GameObject> sources) {
			sources.Add(src);
			var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, isStatic = src.isStatic, hideFlags = src.hideFlags };
			map[src] = go;
			foreach (Component c in src.components) {
				if (c.destroyed) continue;
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(cc);
				map[c] = cc;
				if (c is Behaviour b) ((Behaviour)cc).SetEnabledSilently(b.enabled);
			}
			Transform t = go.transform, st = src.transform;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			if (parent != null) {
				t.parentTransform = parent;
				parent.children.Add(t);
			}
			if (!src.activeSelf) go.SetActiveSilently(false);
			foreach (Transform child in st.children) {
				if (!child.destroyed) CreateTree(child.gameObject, t, sources);
			}
		}

		// Copies the fields of every class below the engine's own base classes (whose state is per object).
		void CopyFields(object from, object to) {
			// Unity copies only serialized fields (public or SerializeField, not NonSerialized).
			// Here every instance field is copied by reflection, private and non-serialized ones
			// included.
			for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType) {
				if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform)) break;
				foreach (FieldInfo f in FieldsOf(t)) {
					object v = Copy(f.GetValue(from));
					if (v != Skip) f.SetValue(to, v);
				}
			}
		}

		static FieldInfo[] FieldsOf(Type t) {
			if (!fieldCache.TryGetValue(t, out FieldInfo[] fs)) {
				fs = t.GetFields(Fields);
				fieldCache[t] = fs;
			}
			return fs;
		}

		object CopyItem(object v) {
			object c = Copy(v);
			return c == Skip ? v : c;
		}

		object Copy(object v) {
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out object c) ? c : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal || v is Type) return v;
			if (map.TryGetValue(v, out object done)) return done;
			if (v is Array a) {
				// Unity does not serialize multidimensional arrays, so its copy keeps the
				// constructor's value. Here the copy gets a shallow Array.Clone of the source's
				// array.
				if (a.Rank != 1) return a.Clone();
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = r;
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyItem(a.GetValue(i)), i);
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var l = (IList)Activator.CreateInstance(t);
				map[v] = l;
				foreach (object item in (IList)v) l.Add(CopyItem(item));
				return l;
			}
			if (t.IsValueType) {
				if (t.Namespace == "UnityEngine" || t.Assembly == typeof(object).Assembly) return v;
				object box = RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, box);
				return box;
			}
			// Delegates, enumerators and other collections start fresh on the copy, as the engine does not copy them.
			if (v is Delegate || v is IEnumerator || v is IEnumerable) return Skip;
			if (t.IsSerializable && t.Assembly != typeof(object).Assembly) {
				object copy = RuntimeHelpers.GetUninitializedObject(t);
				map[v] = copy;
				CopyFields(v, copy);
				return copy;
			}
			// An instance of a class that is not serializable ends up shared by the source and the
			// copy here. Unity does not serialize such a field, so its copy keeps the field's
			// initial value.
			return v;
		}
	}
}
