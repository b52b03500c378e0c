// Stand-in for Wwise callback types (AkCallbackManager, AkCallbackType, AkMusicSyncCallbackInfo): the delegate shapes and flags the game passes to PostEvent.
using System;

[Flags]
public enum AkCallbackType {
	AK_MusicSyncBeat = 1,
	AK_MusicSyncBar = 2,
	AK_MusicSyncUserCue = 4
}

public class AkMusicSyncCallbackInfo {
	public string userCueName { get; set; }
}

public static class AkCallbackManager {
	public delegate void EventCallback(object in_cookie, AkCallbackType in_type, object in_info);
	public delegate void BankCallback(uint in_bankID, IntPtr in_InMemoryBankPtr, AKRESULT in_eLoadResult, object in_Cookie);
}
