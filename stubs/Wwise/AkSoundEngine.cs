// Stand-in for AkSoundEngine (Wwise sound engine API): no audio; records every call, keeps states, global RTPC values and playing events.
using System.Collections.Generic;
using UnityEngine;

public enum AKRESULT {
	AK_Success
}

public static class AkSoundEngine {
	public const uint AK_INVALID_PLAYING_ID = 0;

	// One recorded call: what was called, the name it names (event, state group, RTPC...) and its value.
	public struct Call {
		public string method;
		public string name;
		public string value;
	}

	// A posted event still playing, with the callbacks it asked for.
	public class PlayingEvent {
		public GameObject gameObject;
		public uint callbackFlags;
		public AkCallbackManager.EventCallback callback;
		public object cookie;
	}

	public static bool initialized = true;
	public static readonly List<Call> calls = new List<Call>();
	public static readonly Dictionary<string, string> states = new Dictionary<string, string>();
	public static readonly Dictionary<string, float> globalRtpc = new Dictionary<string, float>();
	public static readonly List<PlayingEvent> playing = new List<PlayingEvent>();
	static uint nextPlayingId = 1;

	// Names of the events posted so far, in order.
	public static List<string> posted {
		get {
			List<string> names = new List<string>();
			foreach (Call c in calls) if (c.method == "PostEvent") names.Add(c.name);
			return names;
		}
	}

	public static bool IsInitialized() => initialized;

	static void Record(string method, string name, string value = null) {
		calls.Add(new Call { method = method, name = name, value = value });
	}

	public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID) => PostEvent(in_pszEventName, in_gameObjectID, 0, null, null);

	// Gives a new playing id; an uninitialised engine or an empty name gives AK_INVALID_PLAYING_ID.
	public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID, uint in_uFlags, AkCallbackManager.EventCallback in_pfnCallback, object in_pCookie) {
		Record("PostEvent", in_pszEventName);
		if (!initialized || string.IsNullOrEmpty(in_pszEventName)) return AK_INVALID_PLAYING_ID;
		playing.Add(new PlayingEvent { gameObject = in_gameObjectID, callbackFlags = in_uFlags, callback = in_pfnCallback, cookie = in_pCookie });
		return nextPlayingId++;
	}

	public static void PostTrigger(string in_pszTrigger, GameObject in_gameObjectID) {
		Record("PostTrigger", in_pszTrigger);
	}

	public static void SetState(string in_pszStateGroup, string in_pszState) {
		Record("SetState", in_pszStateGroup, in_pszState);
		if (initialized) states[in_pszStateGroup] = in_pszState;
	}

	public static void SetSwitch(string in_pszSwitchGroup, string in_pszSwitchState, GameObject in_gameObjectID) {
		Record("SetSwitch", in_pszSwitchGroup, in_pszSwitchState);
	}

	public static void SetRTPCValue(string in_pszRtpcName, float in_value) {
		Record("SetRTPCValue", in_pszRtpcName, in_value.ToString(System.Globalization.CultureInfo.InvariantCulture));
		if (initialized) globalRtpc[in_pszRtpcName] = in_value;
	}

	public static void SetRTPCValue(string in_pszRtpcName, float in_value, GameObject in_gameObjectID) {
		Record("SetRTPCValue", in_pszRtpcName, in_value.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}

	// A sound object's place; with no audio it changes nothing.
	public static void SetObjectPosition(GameObject in_GameObjectID, Vector3 Position, Vector3 Forward, Vector3 Up) {
	}

	// Stops every event playing on the object.
	public static void StopAll(GameObject in_gameObjectID) {
		Record("StopAll", null);
		playing.RemoveAll(p => ReferenceEquals(p.gameObject, in_gameObjectID));
	}

	public static void UnregisterGameObj(GameObject in_gameObjectID) {
		Record("UnregisterGameObj", null);
		playing.RemoveAll(p => ReferenceEquals(p.gameObject, in_gameObjectID));
	}

	// For the host (tests): delivers a music or event callback to every playing event that asked for this type, as the sound engine would.
	public static int RaiseCallback(AkCallbackType type, object info) {
		int delivered = 0;
		foreach (PlayingEvent p in playing.ToArray()) {
			if ((p.callbackFlags & (uint)type) == 0 || p.callback == null) continue;
			p.callback(p.cookie, type, info);
			delivered++;
		}
		return delivered;
	}

	// For the host (tests): forgets every call and all kept state.
	public static void Reset() {
		initialized = true;
		calls.Clear();
		states.Clear();
		globalRtpc.Clear();
		playing.Clear();
	}
}
