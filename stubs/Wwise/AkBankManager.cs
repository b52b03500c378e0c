// Stand-in for AkBankManager (Wwise sound bank loading): no bank data exists, so loading and unloading do nothing.
using System;

public static class AkBankManager {
	public static void LoadBank(string name, bool decodeBank, bool saveDecodedBank) {
	}

	// Completes at once and reports the bank's id through the callback.
	public static void LoadBankAsync(string name, AkCallbackManager.BankCallback callback = null) {
		callback?.Invoke(AkUtilities.ShortIDGenerator.Compute(name), IntPtr.Zero, AKRESULT.AK_Success, null);
	}

	public static void UnloadBank(string name) {
	}
}
