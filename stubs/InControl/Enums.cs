// Stand-in for InControl's enums (input plug-in): keys, mouse buttons, controller controls, device classes and styles, binding kinds.
namespace InControl {
	public enum Key {
		None,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Key0, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9,
		Space, Return, Escape, LeftShift, PadPeriod,
		UpArrow, DownArrow, LeftArrow, RightArrow
	}

	// In the engine's order of mouse buttons (0 left, 1 right, 2 middle).
	public enum Mouse { LeftButton, RightButton, MiddleButton }

	public enum InputControlType {
		LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight,
		RightStickUp, RightStickDown, RightStickLeft, RightStickRight,
		DPadUp, DPadDown, DPadLeft, DPadRight,
		LeftTrigger, RightTrigger, LeftBumper, RightBumper,
		Action1, Action2, Action3, Action4,
		Back, Start, Menu, Options, TouchPadButton
	}

	public enum InputDeviceClass { Unknown, Keyboard, Mouse, Controller, Remote }

	public enum InputDeviceStyle { Unknown, Xbox360, XboxOne, XboxSeriesX, PlayStation2, PlayStation3, PlayStation4, PlayStation5, NintendoSwitch }

	public enum BindingSourceType { None, DeviceBindingSource, KeyBindingSource, MouseBindingSource }

	public enum BindingSourceRejectionType { DuplicateBindingOnAction }
}
