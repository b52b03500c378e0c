// Stand-in for UnityEngine.Input and KeyCode (engine input): the keyboard, mouse and named-button state that the host sets; each frame starts by taking the wheel's turn since the previous one and updating the InControl stand-in.
using System.Collections.Generic;

namespace UnityEngine {
	public enum KeyCode {
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Space, Return, Escape, LeftShift, Minus, KeypadPeriod,
		UpArrow, DownArrow, LeftArrow, RightArrow
	}

	public static class Input {
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<int> mouseHeld = new HashSet<int>();
		static readonly HashSet<string> buttonsHeld = new HashSet<string>();
		static Vector2 scrollSince, scroll;

		// Host side: what the player holds, where the mouse is (in screen pixels), how far the wheel turns.
		public static void SetKey(KeyCode key, bool down) {
			if (down) held.Add(key);
			else held.Remove(key);
		}

		public static void SetMouseButton(int button, bool down) {
			if (down) mouseHeld.Add(button);
			else mouseHeld.Remove(button);
		}

		public static void SetButton(string buttonName, bool down) {
			if (down) buttonsHeld.Add(buttonName);
			else buttonsHeld.Remove(buttonName);
		}

		public static void SetMousePosition(Vector3 position) { mousePosition = position; }
		public static void Scroll(Vector2 delta) { scrollSince += delta; }

		public static Vector3 mousePosition { get; private set; }
		// The wheel's turn since the previous frame.
		public static Vector2 mouseScrollDelta => scroll;

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetMouseButton(int button) { return mouseHeld.Contains(button); }
		public static bool GetButton(string buttonName) { return buttonsHeld.Contains(buttonName); }
		public static bool anyKey => held.Count > 0 || mouseHeld.Count > 0 || InControl.InputManager.AnyButtonHeld;

		// Keys and mouse buttons held now.
		internal static IEnumerable<KeyCode> KeysHeld => held;
		internal static IEnumerable<int> MouseButtonsHeld => mouseHeld;

		internal static void BeginFrame() {
			scroll = scrollSince;
			scrollSince = Vector2.zero;
			InControl.InputManager.Update();
		}

		internal static void ResetAll() {
			held.Clear();
			mouseHeld.Clear();
			buttonsHeld.Clear();
			mousePosition = Vector3.zero;
			scroll = scrollSince = Vector2.zero;
			InControl.InputManager.ResetAll();
		}
	}
}
