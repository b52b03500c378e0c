// Stand-in for UnityEngine.Input and KeyCode (engine input): keyboard, mouse and named-button state that the host sets; each frame starts by finding the keys and buttons pressed since the last one and updating the InControl stand-in.
using System.Collections.Generic;

namespace UnityEngine {
	public enum KeyCode {
		None,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Space, Return, Escape, LeftShift, Minus, KeypadPeriod,
		UpArrow, DownArrow, LeftArrow, RightArrow
	}

	public static class Input {
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly List<KeyCode> pressedSince = new List<KeyCode>();
		static readonly bool[] mouseHeld = new bool[3], mousePressedSince = new bool[3], mouseDown = new bool[3];
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static KeyCode[] keysDown = new KeyCode[0];

		// Host side: what the player holds.
		public static void SetKey(KeyCode key, bool down) {
			if (down && held.Add(key)) pressedSince.Add(key);
			else if (!down) held.Remove(key);
		}

		public static void SetMouseButton(int button, bool down) {
			if (down && !mouseHeld[button]) mousePressedSince[button] = true;
			mouseHeld[button] = down;
		}

		// Named buttons and axes of the engine's input settings ("Console"...).
		public static void SetAxis(string axis, float value) { axes[axis] = value; }

		public static Vector3 mousePosition { get; set; }
		public static Vector2 mouseScrollDelta { get; set; }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetMouseButton(int button) { return button >= 0 && button < mouseHeld.Length && mouseHeld[button]; }
		public static bool GetButton(string buttonName) { return axes.TryGetValue(buttonName, out float v) && v != 0f; }

		public static bool anyKey {
			get {
				if (held.Count > 0) return true;
				foreach (bool b in mouseHeld) if (b) return true;
				return false;
			}
		}

		// Keys and mouse buttons pressed since the previous frame, for this frame only.
		internal static KeyCode[] KeysDown => keysDown;
		internal static bool MouseDown(int button) { return mouseDown[button]; }

		internal static void BeginFrame() {
			keysDown = pressedSince.ToArray();
			pressedSince.Clear();
			for (int i = 0; i < mouseDown.Length; i++) {
				mouseDown[i] = mousePressedSince[i];
				mousePressedSince[i] = false;
			}
			InControl.InputManager.Update();
		}

		internal static void ResetAll() {
			held.Clear();
			pressedSince.Clear();
			keysDown = new KeyCode[0];
			for (int i = 0; i < mouseHeld.Length; i++) mouseHeld[i] = mousePressedSince[i] = mouseDown[i] = false;
			axes.Clear();
			mousePosition = Vector3.zero;
			mouseScrollDelta = Vector2.zero;
			InControl.InputManager.ResetAll();
		}
	}
}
