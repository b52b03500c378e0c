// Stand-in for UnityEngine.Debug: each log call writes one line to standard output.
using System;

namespace UnityEngine {
	public static class Debug {
		public static void Log(object message) { Console.WriteLine(Text(message)); }
		public static void LogError(object message) { Console.WriteLine("Error: " + Text(message)); }
		public static void LogError(object message, Object context) { LogError(message); }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}
}
