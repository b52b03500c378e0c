// Stand-in for the engine's serializer defaults: a serialized field of a scene object is never null (empty array, list or string, a new curve or serializable class).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	internal static class SerializedDefaults {
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static void Fill(object o, int depth = 0) {
			if (depth > 4) return;
			// Fields are filled only for objects up to depth 4 here, while Unity's serializer
			// allows ten levels of nesting.
			for (Type t = o.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(Fields)) {
					if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
					if (f.GetValue(o) != null) continue;
					object value = Create(f.FieldType, depth);
					if (value != null) f.SetValue(o, value);
				}
			}
		}

		static object Create(Type type, int depth) {
			if (type == typeof(string)) return "";
			if (type.IsArray && type.GetArrayRank() == 1) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (type == typeof(AnimationCurve)) return new AnimationCurve();
			if (type.IsClass && !type.IsAbstract && type.IsSerializable && !typeof(Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null) {
				object value = Activator.CreateInstance(type);
				Fill(value, depth + 1);
				return value;
			}
			return null;
		}
	}
}
