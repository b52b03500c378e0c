// Stand-in for AkBankManager (Wwise sound bank loading): keeps the names of loaded banks; no bank data exists.
using System;
using System.Collections.Generic;

public static class AkBankManager {
	public static readonly HashSet<string> loadedBanks = new HashSet<string>();

	public static void LoadBank(string name, bool decodeBank, bool saveDecodedBank) {
		loadedBanks.Add(name);
	}

	// Completes at once and reports the bank's id through the callback.
	public static void LoadBankAsync(string name, AkCallbackManager.BankCallback callback = null) {
		loadedBanks.Add(name);
		callback?.Invoke(AkUtilities.ShortIDGenerator.Compute(name), IntPtr.Zero, AKRESULT.AK_Success, null);
	}

	public static void UnloadBank(string name) {
		loadedBanks.Remove(name);
	}
}
