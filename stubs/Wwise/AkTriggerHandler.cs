// Stand-in for AkTriggerHandler (Wwise integration base of components that react to triggers): hooks HandleEvent to the trigger components named in triggerList, and runs it on the Awake/Start/Destroy triggers.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public abstract class AkTriggerHandler : MonoBehaviour {
	public static readonly int AWAKE_TRIGGER_ID = (int)AkUtilities.ShortIDGenerator.Compute("Awake");
	public static readonly int START_TRIGGER_ID = (int)AkUtilities.ShortIDGenerator.Compute("Start");
	public static readonly int DESTROY_TRIGGER_ID = (int)AkUtilities.ShortIDGenerator.Compute("Destroy");

	public List<int> triggerList = new List<int> { START_TRIGGER_ID };

	// Trigger components this handler subscribed to, so OnDestroy can unsubscribe.
	readonly List<Component> hooked = new List<Component>();

	public abstract void HandleEvent(GameObject in_gameObject);

	protected virtual void Awake() {
		HookTriggers(true);
		if (triggerList.Contains(AWAKE_TRIGGER_ID)) HandleEvent(null);
	}

	protected virtual void Start() {
		if (triggerList.Contains(START_TRIGGER_ID)) HandleEvent(null);
	}

	protected virtual void OnDestroy() {
		HookTriggers(false);
		if (triggerList.Contains(DESTROY_TRIGGER_ID)) HandleEvent(null);
	}

	// The trigger components are the game's classes derived from AkTriggerBase; each has a
	// triggerDelegate field that this handler's HandleEvent joins (or leaves).
	void HookTriggers(bool add) {
		if (!add) {
			foreach (Component c in hooked) SetDelegate(c, false);
			hooked.Clear();
			return;
		}
		Type baseType = FindTriggerBase();
		if (baseType == null) return;
		foreach (int id in triggerList) {
			foreach (Type t in baseType.Assembly.GetTypes()) {
				if (!t.IsClass || t.IsAbstract || !baseType.IsAssignableFrom(t) || t == baseType) continue;
				if ((int)AkUtilities.ShortIDGenerator.Compute(t.Name) != id) continue;
				Component c = GetComponent(t) ?? gameObject.AddComponent(t);
				SetDelegate(c, true);
				hooked.Add(c);
			}
		}
	}

	void SetDelegate(Component c, bool add) {
		FieldInfo field = c.GetType().GetField("triggerDelegate", BindingFlags.Public | BindingFlags.Instance);
		if (field == null) return;
		Delegate handler = Delegate.CreateDelegate(field.FieldType, this, nameof(HandleEvent));
		Delegate current = (Delegate)field.GetValue(c);
		field.SetValue(c, add ? Delegate.Combine(current, handler) : Delegate.Remove(current, handler));
	}

	static Type FindTriggerBase() {
		foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
			Type t = a.GetType("AkTriggerBase");
			if (t != null) return t;
		}
		return null;
	}
}
