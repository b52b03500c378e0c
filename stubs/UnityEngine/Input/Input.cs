// Stand-in for UnityEngine.Input and KeyCode (engine input): the keyboard, mouse and named-button state that the host sets; each frame starts by finding the keys and mouse buttons pressed since the last one, taking the scroll since then, and updating the InControl stand-in.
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
		static readonly List<KeyCode> pressedSince = new List<KeyCode>();
		static KeyCode[] keysDown = new KeyCode[0];
		static readonly HashSet<int> mouseHeld = new HashSet<int>();
		static readonly List<int> mousePressedSince = new List<int>();
		static int[] mouseDown = new int[0];
		static readonly HashSet<string> buttonsHeld = new HashSet<string>();
		static Vector2 scrollSince, scroll;

		// Host side: what the player holds, where the mouse is (in screen pixels), how far the wheel turns.
		public static void SetKey(KeyCode key, bool down) {
			if (down && held.Add(key)) pressedSince.Add(key);
			else if (!down) held.Remove(key);
		}

		public static void SetMouseButton(int button, bool down) {
			if (down && mouseHeld.Add(button)) mousePressedSince.Add(button);
			else if (!down) mouseHeld.Remove(button);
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

		// Keys and mouse buttons pressed since the previous frame, for this frame only.
		internal static KeyCode[] KeysDown => keysDown;
		internal static int[] MouseButtonsDown => mouseDown;

		internal static void BeginFrame() {
			keysDown = pressedSince.ToArray();
			pressedSince.Clear();
			mouseDown = mousePressedSince.ToArray();
			mousePressedSince.Clear();
			scroll = scrollSince;
			scrollSince = Vector2.zero;
			InControl.InputManager.Update();
		}

		internal static void ResetAll() {
			held.Clear();
			pressedSince.Clear();
			keysDown = new KeyCode[0];
			mouseHeld.Clear();
			mousePressedSince.Clear();
			mouseDown = new int[0];
			buttonsHeld.Clear();
			mousePosition = Vector3.zero;
			scroll = scrollSince = Vector2.zero;
			InControl.InputManager.ResetAll();
		}
	}
}
