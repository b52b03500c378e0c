// Stand-in for InControl's binding sources and listen options (input plug-in): a key combination, a mouse button or a controller control that an action reads, equal by kind and control, with display names per controller style.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace InControl {
	public abstract class BindingSource {
		public abstract string Name { get; }
		public abstract string DeviceName { get; }
		public abstract InputDeviceClass DeviceClass { get; }
		public abstract InputDeviceStyle DeviceStyle { get; }
		public abstract BindingSourceType BindingSourceType { get; }

		// 0..1 for the current frame.
		internal abstract float GetValue();
		// "Kind:data", read back by Parse.
		internal abstract string Save();

		/// <summary>
		/// Reads back the "Kind:data" text that Save writes, unlike InControl, whose binding
		/// sources save and load themselves through a BinaryWriter and BinaryReader.
		/// </summary>
		internal static BindingSource Parse(string text) {
			int colon = text.IndexOf(':');
			if (colon < 0) return null;
			string kind = text.Substring(0, colon), data = text.Substring(colon + 1);
			switch (kind) {
				case "Key":
					var keys = new List<Key>();
					foreach (string k in data.Split('+')) {
						if (!Enum.TryParse(k, out Key key)) return null;
						keys.Add(key);
					}
					return new KeyBindingSource(keys.ToArray());
				case "Mouse":
					return Enum.TryParse(data, out Mouse m) ? new MouseBindingSource(m) : null;
				case "Device":
					return Enum.TryParse(data, out InputControlType c) ? new DeviceBindingSource(c) : null;
			}
			return null;
		}

		// "LeftArrow" -> "Left Arrow".
		internal static string Words(string name) { return Regex.Replace(name, "(?<=[a-z])(?=[A-Z])", " "); }

		public override bool Equals(object obj) { return obj is BindingSource b && b.GetType() == GetType() && b.Save() == Save(); }
		public override int GetHashCode() { return Save().GetHashCode(); }

		public static bool operator ==(BindingSource a, BindingSource b) {
			if (ReferenceEquals(a, b)) return true;
			if (a is null || b is null) return false;
			return a.Equals(b);
		}

		public static bool operator !=(BindingSource a, BindingSource b) { return !(a == b); }
	}

	// Held while every key of the combination is held.
	public class KeyBindingSource : BindingSource {
		static readonly Dictionary<Key, KeyCode> keyCodes = new Dictionary<Key, KeyCode>();
		static readonly Dictionary<KeyCode, Key> fromKeyCodes = new Dictionary<KeyCode, Key>();
		readonly Key[] keys;

		static KeyBindingSource() {
			foreach (Key k in Enum.GetValues(typeof(Key))) {
				string n = k.ToString();
				if (n.Length == 4 && n.StartsWith("Key")) n = "Alpha" + n[3];
				else if (k == Key.PadPeriod) n = "KeypadPeriod";
				if (k != Key.None && Enum.TryParse(n, out KeyCode code)) {
					keyCodes[k] = code;
					fromKeyCodes[code] = k;
				}
			}
		}

		public KeyBindingSource(params Key[] keys) { this.keys = (Key[])keys.Clone(); }

		internal static Key FromKeyCode(KeyCode code) { return fromKeyCodes.TryGetValue(code, out Key k) ? k : Key.None; }

		// "Key1" -> "1", "LeftShift" -> "Left Shift"; a combination joined with " + ".
		public override string Name => string.Join(" + ", keys.Select(KeyName));

		static string KeyName(Key k) {
			string n = k.ToString();
			return n.Length == 4 && n.StartsWith("Key") ? n.Substring(3) : Words(n);
		}
		public override string DeviceName => "Keyboard";
		public override InputDeviceClass DeviceClass => InputDeviceClass.Keyboard;
		public override InputDeviceStyle DeviceStyle => InputDeviceStyle.Unknown;
		public override BindingSourceType BindingSourceType => BindingSourceType.KeyBindingSource;

		internal override float GetValue() {
			if (keys.Length == 0) return 0f;
			foreach (Key k in keys) {
				if (!keyCodes.TryGetValue(k, out KeyCode code) || !Input.GetKey(code)) return 0f;
			}
			return 1f;
		}

		internal override string Save() { return "Key:" + string.Join("+", keys); }
	}

	public class MouseBindingSource : BindingSource {
		readonly Mouse button;

		public MouseBindingSource(Mouse mouseControl) { button = mouseControl; }

		public override string Name => button.ToString();
		public override string DeviceName => "Mouse";
		public override InputDeviceClass DeviceClass => InputDeviceClass.Mouse;
		public override InputDeviceStyle DeviceStyle => InputDeviceStyle.Unknown;
		public override BindingSourceType BindingSourceType => BindingSourceType.MouseBindingSource;

		internal override float GetValue() { return Input.GetMouseButton((int)button) ? 1f : 0f; }
		internal override string Save() { return "Mouse:" + button; }
	}

	// A control of the active controller; its name follows that controller's style.
	public class DeviceBindingSource : BindingSource {
		readonly InputControlType control;

		public DeviceBindingSource(InputControlType control) { this.control = control; }

		public override string Name {
			get {
				InputDeviceStyle style = InputManager.ActiveDevice.DeviceStyle;
				bool ps = style >= InputDeviceStyle.PlayStation2 && style <= InputDeviceStyle.PlayStation5;
				if (control >= InputControlType.Action1 && control <= InputControlType.Action4) {
					string[] faces = ps ? new[] { "Cross", "Circle", "Square", "Triangle" }
						: style == InputDeviceStyle.NintendoSwitch ? new[] { "B", "A", "Y", "X" }
						: new[] { "A", "B", "X", "Y" };
					return faces[control - InputControlType.Action1];
				}
				if (ps && control == InputControlType.Back) return "Share";
				return Words(control.ToString()).Replace("Touch Pad", "TouchPad");
			}
		}

		public override string DeviceName => InputManager.ActiveDevice.Name;
		public override InputDeviceClass DeviceClass => InputManager.ActiveDevice.DeviceClass;
		public override InputDeviceStyle DeviceStyle => InputManager.ActiveDevice.DeviceStyle;
		public override BindingSourceType BindingSourceType => BindingSourceType.DeviceBindingSource;

		/// <summary>
		/// Always reads the control from InputManager.ActiveDevice, unlike InControl, whose
		/// GetValue takes the device to read as an argument.
		/// </summary>
		internal override float GetValue() { return InputManager.ActiveDevice.GetControl(control); }
		internal override string Save() { return "Device:" + control; }
	}

	// How an action set listens for a new binding, and the callbacks on what it finds.
	public class BindingListenOptions {
		public bool IncludeKeys { get; set; } = true;
		public bool IncludeControllers { get; set; } = true;
		public bool IncludeMouseButtons { get; set; }
		// Takes the found binding off the set's other actions.
		public bool UnsetDuplicateBindingsOnSet { get; set; }
		// False rejects the binding and listening goes on.
		public Func<PlayerAction, BindingSource, bool> OnBindingFound { get; set; }
		public Action<PlayerAction, BindingSource> OnBindingAdded { get; set; }
		public Action<PlayerAction, BindingSource, BindingSourceRejectionType> OnBindingRejected { get; set; }
	}
}
