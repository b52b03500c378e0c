// Stand-in for InControl's PlayerActionSet, PlayerAction and PlayerTwoAxisAction (input plug-in): named actions read their bindings once a frame, can listen for a new binding, and save/load their bindings as text.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using UnityEngine;

namespace InControl {
	public class PlayerActionSet {
		readonly List<PlayerAction> actions = new List<PlayerAction>();
		PlayerAction listening;
		BindingSource replacing, pressed;
		bool ready;

		public PlayerActionSet() { InputManager.actionSets.Add(this); }

		public BindingListenOptions ListenOptions { get; set; } = new BindingListenOptions();

		public PlayerAction CreatePlayerAction(string name) {
			var action = new PlayerAction(name, this);
			actions.Add(action);
			return action;
		}

		public PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeXAction, PlayerAction positiveXAction, PlayerAction negativeYAction, PlayerAction positiveYAction) {
			return new PlayerTwoAxisAction(negativeXAction, positiveXAction, negativeYAction, positiveYAction);
		}

		// Every action back to its default bindings.
		public void Reset() {
			foreach (PlayerAction a in actions) a.ResetBindings();
		}

		// One line per action: "name=Kind:data|Kind:data".
		public string Save() {
			var text = new StringBuilder();
			foreach (PlayerAction a in actions) {
				text.Append(a.Name).Append('=');
				for (int i = 0; i < a.Bindings.Count; i++) text.Append(i > 0 ? "|" : "").Append(a.Bindings[i].Save());
				text.Append('\n');
			}
			return text.ToString();
		}

		// Restores the bindings of the actions named in a Save() text; lines that name no action are skipped.
		public void Load(string data) {
			if (string.IsNullOrEmpty(data)) return;
			foreach (string line in data.Split('\n')) {
				int eq = line.IndexOf('=');
				if (eq < 0) continue;
				PlayerAction action = actions.Find(a => a.Name == line.Substring(0, eq));
				if (action == null) continue;
				var bindings = new List<BindingSource>();
				foreach (string item in line.Substring(eq + 1).Split('|')) {
					BindingSource b = BindingSource.Parse(item);
					if (b != null && !bindings.Contains(b)) bindings.Add(b);
				}
				action.SetBindings(bindings);
			}
		}

		internal void Listen(PlayerAction action, BindingSource binding) {
			listening = action;
			replacing = binding;
			ready = false;
			pressed = null;
		}

		internal void StopListening(PlayerAction action) {
			if (listening == action) listening = null;
		}

		internal void Update() {
			if (listening != null) FindBinding();
			foreach (PlayerAction a in actions) a.Update();
		}

		// The keys, mouse buttons and controls held now, of the kinds that the options include.
		static IEnumerable<BindingSource> Held(BindingListenOptions options) {
			if (options.IncludeKeys) {
				foreach (KeyCode code in Input.KeysHeld) {
					Key key = KeyBindingSource.FromKeyCode(code);
					if (key != Key.None) yield return new KeyBindingSource(key);
				}
			}
			if (options.IncludeMouseButtons) {
				foreach (int button in Input.MouseButtonsHeld) {
					if (button <= (int)Mouse.MiddleButton) yield return new MouseBindingSource((Mouse)button);
				}
			}
			if (options.IncludeControllers) {
				foreach (InputControlType c in InputManager.ActiveDevice.Held()) yield return new DeviceBindingSource(c);
			}
		}

		// Once nothing that the options include is held, the first key, mouse button or control pressed becomes the listening action's binding when it is let go.
		void FindBinding() {
			BindingListenOptions options = ListenOptions;
			if (pressed == null) {
				BindingSource held = Held(options).FirstOrDefault();
				if (!ready) ready = held == null;
				else pressed = held;
				return;
			}
			if (pressed.GetValue() >= InputDevice.PressThreshold) return;
			BindingSource found = pressed;
			pressed = null;

			PlayerAction action = listening;
			if (options.OnBindingFound != null && !options.OnBindingFound(action, found)) return;
			listening = null;
			if (action.HasBinding(found) && found != replacing) {
				options.OnBindingRejected?.Invoke(action, found, BindingSourceRejectionType.DuplicateBindingOnAction);
				return;
			}
			if (options.UnsetDuplicateBindingsOnSet) {
				foreach (PlayerAction a in actions) {
					if (a != action) a.RemoveBinding(found);
				}
			}
			if (replacing == null || !action.ReplaceBinding(replacing, found)) action.AddBinding(found);
			options.OnBindingAdded?.Invoke(action, found);
		}
	}

	public class PlayerAction {
		readonly PlayerActionSet owner;
		readonly List<BindingSource> bindings = new List<BindingSource>();
		readonly List<BindingSource> defaults = new List<BindingSource>();
		InputDevice lastDevice;

		internal PlayerAction(string name, PlayerActionSet owner) {
			Name = name;
			this.owner = owner;
			Bindings = bindings.AsReadOnly();
		}

		public string Name { get; }
		public ReadOnlyCollection<BindingSource> Bindings { get; }
		// 0..1: the strongest of the bindings this frame.
		internal float Value { get; private set; }
		public bool IsPressed => Value >= InputDevice.PressThreshold;
		// Kind of device whose binding last moved the action.
		public InputDeviceClass LastDeviceClass { get; private set; }
		public InputDeviceStyle LastDeviceStyle { get; private set; }
		public InputDevice ActiveDevice => lastDevice ?? InputManager.ActiveDevice;

		public void AddDefaultBinding(params Key[] keys) { AddDefaultBinding(new KeyBindingSource(keys)); }
		public void AddDefaultBinding(Mouse control) { AddDefaultBinding(new MouseBindingSource(control)); }
		public void AddDefaultBinding(InputControlType control) { AddDefaultBinding(new DeviceBindingSource(control)); }

		// Also binds it now if the action lacks it.
		public bool AddDefaultBinding(BindingSource binding) {
			if (binding == null) return false;
			if (!defaults.Contains(binding)) defaults.Add(binding);
			return AddBinding(binding);
		}

		public bool AddBinding(BindingSource binding) {
			if (binding == null || bindings.Contains(binding)) return false;
			bindings.Add(binding);
			return true;
		}

		public bool HasBinding(BindingSource binding) { return binding != null && bindings.Contains(binding); }

		// Puts replaceWithBinding in the place of findBinding; false if the action does not have findBinding.
		public bool ReplaceBinding(BindingSource findBinding, BindingSource replaceWithBinding) {
			int i = findBinding == null ? -1 : bindings.IndexOf(findBinding);
			if (i < 0 || replaceWithBinding == null) return false;
			if (bindings.Contains(replaceWithBinding) && bindings[i] != replaceWithBinding) bindings.RemoveAt(i);
			else bindings[i] = replaceWithBinding;
			return true;
		}

		// The next input found (see the set's ListenOptions) replaces the binding, or is added when it is null.
		public void ListenForBindingReplacing(BindingSource binding) { owner.Listen(this, binding); }
		public void StopListeningForBinding() { owner.StopListening(this); }

		internal void RemoveBinding(BindingSource binding) { bindings.Remove(binding); }

		internal void SetBindings(List<BindingSource> list) {
			bindings.Clear();
			bindings.AddRange(list);
		}

		internal void ResetBindings() { SetBindings(defaults); }

		internal void Update() {
			float best = 0f;
			BindingSource from = null;
			foreach (BindingSource b in bindings) {
				float v = b.GetValue();
				if (v > best) { best = v; from = b; }
			}
			Value = best;
			if (from != null) {
				LastDeviceClass = from.DeviceClass;
				LastDeviceStyle = from.DeviceStyle;
				lastDevice = from is DeviceBindingSource ? InputManager.ActiveDevice : null;
			}
		}
	}

	// Two axes from four actions: x = positive - negative.
	public class PlayerTwoAxisAction {
		readonly PlayerAction negativeX, positiveX, negativeY, positiveY;

		internal PlayerTwoAxisAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY) {
			this.negativeX = negativeX;
			this.positiveX = positiveX;
			this.negativeY = negativeY;
			this.positiveY = positiveY;
		}

		public float X => positiveX.Value - negativeX.Value;
		public float Y => positiveY.Value - negativeY.Value;
	}
}
