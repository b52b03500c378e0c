// Stand-in for InControl's InputDevice, input controls, InputManager and InControlManager (input plug-in): controllers whose control values the host sets, updated once a frame; the manager keeps the devices, the active one, and updates every action set.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace InControl {
	public class InputControl {
		internal float value;

		public static implicit operator float(InputControl control) { return control.value; }
	}

	public class TwoAxisInputControl {
		internal Vector2 value, lastValue;

		// Moved since the previous frame.
		public bool HasChanged => value != lastValue;
	}

	public class InputDevice {
		internal const float PressThreshold = 0.5f;

		readonly Dictionary<InputControlType, float> setValues = new Dictionary<InputControlType, float>();
		Dictionary<InputControlType, float> current = new Dictionary<InputControlType, float>(), previous = new Dictionary<InputControlType, float>();

		public InputDevice(string name, InputDeviceClass deviceClass, InputDeviceStyle deviceStyle) {
			Name = name;
			DeviceClass = deviceClass;
			DeviceStyle = deviceStyle;
		}

		public string Name { get; }
		public InputDeviceClass DeviceClass { get; }
		public InputDeviceStyle DeviceStyle { get; }
		public bool Passive { get; set; }

		public InputControl LeftTrigger { get; } = new InputControl();
		public InputControl RightTrigger { get; } = new InputControl();
		public TwoAxisInputControl LeftStick { get; } = new TwoAxisInputControl();
		public TwoAxisInputControl RightStick { get; } = new TwoAxisInputControl();
		public TwoAxisInputControl DPad { get; } = new TwoAxisInputControl();
		// A button (not a stick direction) went down this frame; one is held.
		public bool AnyButtonWasPressed { get; private set; }
		internal bool AnyButtonHeld => Held().Any(c => !IsStick(c));

		// Host side: the control's value from the next frame on (0..1; stick directions are separate controls).
		public void SetControl(InputControlType control, float value) { setValues[control] = value; }

		// The controller's motors and light; no controller is there to show them.
		public void Vibrate(float leftMotor, float rightMotor) { }

		public void SetLightColor(float red, float green, float blue) { }

		internal float GetControl(InputControlType control) { return current.TryGetValue(control, out float v) ? v : 0f; }

		internal bool WasPressed(InputControlType control) {
			return GetControl(control) >= PressThreshold && !(previous.TryGetValue(control, out float v) && v >= PressThreshold);
		}

		internal IEnumerable<InputControlType> PressedThisFrame() {
			foreach (InputControlType c in current.Keys) {
				if (WasPressed(c)) yield return c;
			}
		}

		internal IEnumerable<InputControlType> Held() { return current.Where(c => c.Value >= PressThreshold).Select(c => c.Key); }

		internal static bool IsStick(InputControlType c) { return c >= InputControlType.LeftStickUp && c <= InputControlType.RightStickRight; }

		internal void Update() {
			previous = current;
			current = new Dictionary<InputControlType, float>(setValues);
			LeftTrigger.value = GetControl(InputControlType.LeftTrigger);
			RightTrigger.value = GetControl(InputControlType.RightTrigger);
			Axis(LeftStick, InputControlType.LeftStickLeft, InputControlType.LeftStickRight, InputControlType.LeftStickDown, InputControlType.LeftStickUp);
			Axis(RightStick, InputControlType.RightStickLeft, InputControlType.RightStickRight, InputControlType.RightStickDown, InputControlType.RightStickUp);
			Axis(DPad, InputControlType.DPadLeft, InputControlType.DPadRight, InputControlType.DPadDown, InputControlType.DPadUp);
			AnyButtonWasPressed = false;
			foreach (InputControlType c in PressedThisFrame()) {
				if (!IsStick(c)) AnyButtonWasPressed = true;
			}
		}

		void Axis(TwoAxisInputControl axis, InputControlType left, InputControlType right, InputControlType down, InputControlType up) {
			axis.lastValue = axis.value;
			axis.value = new Vector2(GetControl(right) - GetControl(left), GetControl(up) - GetControl(down));
		}

		internal bool Moved => AnyButtonWasPressed || LeftStick.HasChanged || RightStick.HasChanged || DPad.HasChanged;
	}

	public static class InputManager {
		static readonly List<InputDevice> devices = new List<InputDevice>();
		internal static readonly List<PlayerActionSet> actionSets = new List<PlayerActionSet>();
		static bool setUp;

		static InputManager() { ResetDevices(); }

		public static ReadOnlyCollection<InputDevice> Devices { get; } = devices.AsReadOnly();
		// The device that last had input; at first a controller named "Controller" that the host can press.
		public static InputDevice ActiveDevice { get; private set; }

		// A button of any device is held.
		internal static bool AnyButtonHeld => devices.Exists(d => d.AnyButtonHeld);

		public static event Action<InputDevice> OnDeviceAttached;
		public static event Action<InputDevice> OnDeviceDetached;
		public static event Action<InputDevice> OnActiveDeviceChanged;
		public static event Action OnSetup;
		public static event Action OnReset;

		// Host side.
		public static void AttachDevice(InputDevice device) {
			if (devices.Contains(device)) return;
			devices.Add(device);
			OnDeviceAttached?.Invoke(device);
		}

		static void SetActive(InputDevice device) {
			ActiveDevice = device;
			OnActiveDeviceChanged?.Invoke(device);
		}

		static void ResetDevices() {
			devices.Clear();
			devices.Add(new InputDevice("Controller", InputDeviceClass.Controller, InputDeviceStyle.XboxOne));
			ActiveDevice = devices[0];
		}

		// Once a frame, from Input.BeginFrame: devices, then the active device, then every action set.
		internal static void Update() {
			if (!setUp) {
				setUp = true;
				OnSetup?.Invoke();
			}
			foreach (InputDevice d in devices) d.Update();
			// A pressed device becomes active even while passive: the game keeps a pad passive until the fixed step after its press.
			foreach (InputDevice d in devices) {
				if (d != ActiveDevice && (d.AnyButtonWasPressed || !d.Passive && d.Moved)) {
					SetActive(d);
					break;
				}
			}
			foreach (PlayerActionSet set in actionSets.ToArray()) set.Update();
		}

		internal static void ResetAll() {
			OnReset?.Invoke();
			OnDeviceAttached = OnDeviceDetached = OnActiveDeviceChanged = null;
			OnSetup = OnReset = null;
			actionSets.Clear();
			setUp = false;
			ResetDevices();
		}
	}

	public static class InControlManager {
		// Whether XInput is read by an outside library; kept as set.
		public static bool useXInputExternal;
	}
}
