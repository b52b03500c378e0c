// Stand-in for the engine's script messaging: finds message methods (Awake, Update, SendMessage targets...) by reflection on any access level and calls them, logging exceptions as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Messages {
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string, Type, bool), MethodInfo> cache = new Dictionary<(Type, string, Type, bool), MethodInfo>();

		// The most derived method of that name taking no parameter, or (withValue) one parameter that accepts argType.
		internal static MethodInfo Find(Type type, string name, Type argType, bool withValue) {
			var key = (type, name, argType, withValue);
			if (cache.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(Flags)) {
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (withValue && ps.Length == 1 && Accepts(ps[0].ParameterType, argType)) { found = m; break; }
					if (ps.Length == 0 && found == null) found = m;
				}
			}
			cache[key] = found;
			return found;
		}

		static bool Accepts(Type param, Type arg) {
			if (arg == null) return !param.IsValueType || Nullable.GetUnderlyingType(param) != null;
			return param.IsAssignableFrom(arg);
		}

		// Calls a parameterless message such as Awake; a coroutine message (IEnumerator Start) is started as a coroutine.
		internal static void CallMessage(MonoBehaviour mb, string name) {
			MethodInfo m = Find(mb.GetType(), name, null, false);
			if (m == null) return;
			object result = Invoke(mb, m, null);
			if (result is IEnumerator routine && mb && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
		}

		internal static Action Delegate(MonoBehaviour mb, string name) {
			MethodInfo m = Find(mb.GetType(), name, null, false);
			if (m == null) return null;
			if (m.ReturnType != typeof(void)) return () => Invoke(mb, m, null);
			return (Action)m.CreateDelegate(typeof(Action), mb);
		}

		// SendMessage to one behaviour; false if it has no such method.
		internal static bool Call(MonoBehaviour mb, string name, object value, bool hasValue) {
			MethodInfo m = Find(mb.GetType(), name, value?.GetType(), hasValue);
			if (m == null) return false;
			object result = Invoke(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
			if (result is IEnumerator routine && mb && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
			return true;
		}

		internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options) {
			bool any = false;
			foreach (Component c in go.components.ToArray()) {
				if (c is MonoBehaviour mb && !mb.destroyed) any |= Call(mb, name, value, hasValue);
			}
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage: no component takes " + name + ".");
		}

		internal static object Invoke(object target, MethodInfo m, object[] args) {
			try {
				return m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				Report(e.InnerException ?? e);
			} catch (Exception e) {
				Report(e);
			}
			return null;
		}

		// The last exception caught from the game's code, for the host to read and clear.
		public static Exception caught;

		internal static void Report(Exception e) {
			caught = e;
			Console.WriteLine(e.GetType().FullName + ": " + e.Message + Environment.NewLine + e.StackTrace);
		}
	}
}
