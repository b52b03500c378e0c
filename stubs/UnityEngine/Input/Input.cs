// Stand-in for UnityEngine.Input and KeyCode (engine input): the keyboard state that the host sets (the host presses no mouse or named buttons); each frame starts by finding the keys pressed since the last one and updating the InControl stand-in.
using System.Collections.Generic;

namespace UnityEngine {
	public enum KeyCode {
		A, B, C, D, E, G, L, P, Q, R, S, V, W, X, Z,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha7, Alpha8, Alpha9,
		Space, Return, Escape, LeftShift, Minus, KeypadPeriod,
		UpArrow, DownArrow, LeftArrow, RightArrow
	}

	public static class Input {
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly List<KeyCode> pressedSince = new List<KeyCode>();
		static KeyCode[] keysDown = new KeyCode[0];

		// Host side: what the player holds.
		public static void SetKey(KeyCode key, bool down) {
			if (down && held.Add(key)) pressedSince.Add(key);
			else if (!down) held.Remove(key);
		}

		public static Vector3 mousePosition => Vector3.zero;
		public static Vector2 mouseScrollDelta => Vector2.zero;

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetButton(string buttonName) { return false; }
		public static bool anyKey => held.Count > 0;

		// Keys pressed since the previous frame, for this frame only.
		internal static KeyCode[] KeysDown => keysDown;

		internal static void BeginFrame() {
			keysDown = pressedSince.ToArray();
			pressedSince.Clear();
			InControl.InputManager.Update();
		}

		internal static void ResetAll() {
			held.Clear();
			pressedSince.Clear();
			keysDown = new KeyCode[0];
			InControl.InputManager.ResetAll();
		}
	}
}
