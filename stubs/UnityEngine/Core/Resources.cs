// Stand-in for UnityEngine.Resources and AsyncOperation: lists live objects; nothing is loaded or unloaded from disk.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public static class Resources {
		// Every live object of the type, inactive ones and assets included.
		public static Object[] FindObjectsOfTypeAll(Type type) {
			var list = new List<Object>();
			foreach (Object o in Object.FindLive<Object>(true)) {
				if (type.IsInstanceOfType(o)) list.Add(o);
			}
			return list.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets() {
			return new AsyncOperation();
		}
	}

	public class AsyncOperation {
	}
}
