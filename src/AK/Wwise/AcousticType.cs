#if UNITY_EDITOR
using UnityEditor;
#endif
using System;
using UnityEngine;

namespace AK.Wwise
{
	[Serializable]
	public class AcousticTexture : BaseType
	{
		public WwiseAcousticTextureReference WwiseObjectReference = null;

		public override WwiseObjectReference ObjectReference
		{
			get { return WwiseObjectReference; }
			set { WwiseObjectReference = value as WwiseAcousticTextureReference; }
		}

		public override WwiseObjectType WwiseObjectType
		{
			get { return global::WwiseObjectType.AcousticTexture; }
		}
	}

	[Serializable]
	public class AuxBus : BaseType
	{
		public WwiseAuxBusReference WwiseObjectReference = null;

		public override WwiseObjectReference ObjectReference
		{
			get { return WwiseObjectReference; }
			set { WwiseObjectReference = value as WwiseAuxBusReference; }
		}

		public override WwiseObjectType WwiseObjectType
		{
			get { return global::WwiseObjectType.AuxBus; }
		}
	}

	[Serializable]
	public class Bank : BaseType
	{
		public WwiseBankReference WwiseObjectReference = null;

		public override WwiseObjectReference ObjectReference
		{
			get { return WwiseObjectReference; }
			set { WwiseObjectReference = value as WwiseBankReference; }
		}

		public override WwiseObjectType WwiseObjectType
		{
			get { return global::WwiseObjectType.Soundbank; }
		}

		/// <summary>
		/// Load a Soundbank in memory using Init.bnk Directory and Language Path (synchronous).
		/// </summary>
		/// <param name="decodeBank">Decode bank if true (default is false)</param>
		/// <param name="saveDecodedBank">Save decoded bank if true (default is false). This parameter is a no op if decodeBank is false.</param>
		public void Load(bool decodeBank = false, bool saveDecodedBank = false)
		{
			if (IsValid())
				AkBankManager.LoadBank(Name, decodeBank, saveDecodedBank);
		}

		/// <summary>
		/// Load a Soundbank in memory using Init.bnk Directory and Language Path (asynchronous).
		/// </summary>
		/// <param name="callback">aBankCallback must be non-null</param>
		public void LoadAsync(AkCallbackManager.BankCallback callback = null)
		{
			if (IsValid())
				AkBankManager.LoadBankAsync(Name, callback);
		}

		/// <summary>
		/// Unload a Soundbank from memory by name (synchronous).
		/// </summary>
		public void Unload()
		{
			if (IsValid())
				AkBankManager.UnloadBank(Name);
		}
	}
}
