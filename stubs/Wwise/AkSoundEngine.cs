// Stand-in for AkSoundEngine (Wwise sound engine API): no audio; records every call, keeps states, switches, RTPC values, positions and playing events.
using System.Collections.Generic;
using UnityEngine;

public enum AKRESULT {
	AK_NotImplemented = 0,
	AK_Success = 1,
	AK_Fail = 2
}

public static class AkSoundEngine {
	public const uint AK_INVALID_PLAYING_ID = 0;

	// One recorded call: what was called, the name it names (event, state group, RTPC...), its value and object.
	public struct Call {
		public string method;
		public string name;
		public string value;
		public GameObject gameObject;
		public override string ToString() => method + " " + name + (value != null ? " = " + value : "") + (gameObject is not null ? " on " + gameObject.name : "");
	}

	// A posted event still playing, with the callbacks it asked for.
	public class PlayingEvent {
		public uint playingId;
		public string eventName;
		public GameObject gameObject;
		public uint callbackFlags;
		public AkCallbackManager.EventCallback callback;
		public object cookie;
	}

	public static bool initialized = true;
	public static readonly List<Call> calls = new List<Call>();
	public static readonly Dictionary<string, string> states = new Dictionary<string, string>();
	public static readonly Dictionary<string, float> globalRtpc = new Dictionary<string, float>();
	public static readonly Dictionary<GameObject, Dictionary<string, string>> switches = new Dictionary<GameObject, Dictionary<string, string>>();
	public static readonly Dictionary<GameObject, Dictionary<string, float>> objectRtpc = new Dictionary<GameObject, Dictionary<string, float>>();
	public static readonly Dictionary<GameObject, Vector3> positions = new Dictionary<GameObject, Vector3>();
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

	static void Record(string method, string name, string value, GameObject gameObject) {
		calls.Add(new Call { method = method, name = name, value = value, gameObject = gameObject });
	}

	public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID) => PostEvent(in_pszEventName, in_gameObjectID, 0, null, null);

	// Gives a new playing id; an uninitialised engine or an empty name gives AK_INVALID_PLAYING_ID.
	public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID, uint in_uFlags, AkCallbackManager.EventCallback in_pfnCallback, object in_pCookie) {
		Record("PostEvent", in_pszEventName, null, in_gameObjectID);
		if (!initialized || string.IsNullOrEmpty(in_pszEventName)) return AK_INVALID_PLAYING_ID;
		uint id = nextPlayingId++;
		playing.Add(new PlayingEvent { playingId = id, eventName = in_pszEventName, gameObject = in_gameObjectID, callbackFlags = in_uFlags, callback = in_pfnCallback, cookie = in_pCookie });
		return id;
	}

	public static AKRESULT PostTrigger(string in_pszTrigger, GameObject in_gameObjectID) {
		Record("PostTrigger", in_pszTrigger, null, in_gameObjectID);
		return Result();
	}

	public static AKRESULT SetState(string in_pszStateGroup, string in_pszState) {
		Record("SetState", in_pszStateGroup, in_pszState, null);
		if (!initialized) return AKRESULT.AK_Fail;
		states[in_pszStateGroup] = in_pszState;
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetSwitch(string in_pszSwitchGroup, string in_pszSwitchState, GameObject in_gameObjectID) {
		Record("SetSwitch", in_pszSwitchGroup, in_pszSwitchState, in_gameObjectID);
		if (!initialized || in_gameObjectID is null) return AKRESULT.AK_Fail;
		if (!switches.TryGetValue(in_gameObjectID, out var groups)) switches[in_gameObjectID] = groups = new Dictionary<string, string>();
		groups[in_pszSwitchGroup] = in_pszSwitchState;
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetRTPCValue(string in_pszRtpcName, float in_value) {
		Record("SetRTPCValue", in_pszRtpcName, in_value.ToString(System.Globalization.CultureInfo.InvariantCulture), null);
		if (!initialized) return AKRESULT.AK_Fail;
		globalRtpc[in_pszRtpcName] = in_value;
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetRTPCValue(string in_pszRtpcName, float in_value, GameObject in_gameObjectID) {
		Record("SetRTPCValue", in_pszRtpcName, in_value.ToString(System.Globalization.CultureInfo.InvariantCulture), in_gameObjectID);
		if (!initialized || in_gameObjectID is null) return AKRESULT.AK_Fail;
		if (!objectRtpc.TryGetValue(in_gameObjectID, out var values)) objectRtpc[in_gameObjectID] = values = new Dictionary<string, float>();
		values[in_pszRtpcName] = in_value;
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetObjectPosition(GameObject in_GameObjectID, Vector3 Position, Vector3 Forward, Vector3 Up) {
		if (!initialized || in_GameObjectID is null) return AKRESULT.AK_Fail;
		positions[in_GameObjectID] = Position;
		return AKRESULT.AK_Success;
	}

	// Stops every event playing on the object.
	public static void StopAll(GameObject in_gameObjectID) {
		Record("StopAll", null, null, in_gameObjectID);
		playing.RemoveAll(p => ReferenceEquals(p.gameObject, in_gameObjectID));
	}

	public static AKRESULT UnregisterGameObj(GameObject in_gameObjectID) {
		Record("UnregisterGameObj", null, null, in_gameObjectID);
		if (in_gameObjectID is null) return AKRESULT.AK_Fail;
		playing.RemoveAll(p => ReferenceEquals(p.gameObject, in_gameObjectID));
		switches.Remove(in_gameObjectID);
		objectRtpc.Remove(in_gameObjectID);
		positions.Remove(in_gameObjectID);
		return AKRESULT.AK_Success;
	}

	static AKRESULT Result() => initialized ? AKRESULT.AK_Success : AKRESULT.AK_Fail;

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
		switches.Clear();
		objectRtpc.Clear();
		positions.Clear();
		playing.Clear();
		AkBankManager.loadedBanks.Clear();
	}
}
