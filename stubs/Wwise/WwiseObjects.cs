// Stand-in for the Wwise integration's object references (WwiseObjectType, WwiseObjectReference and its kinds, AK.Wwise.BaseType): a named Wwise object with its short id.
using System;
using UnityEngine;

public enum WwiseObjectType {
	None,
	AuxBus,
	Soundbank,
	AcousticTexture
}

[Serializable]
public abstract class WwiseObjectReference : UnityEngine.Object {
	public string objectName = "";
	public Guid guid;

	public string ObjectName { get { return objectName; } set { objectName = value; } }
	public virtual string DisplayName => objectName;
	public uint Id => AkUtilities.ShortIDGenerator.Compute(objectName);
	public abstract WwiseObjectType WwiseObjectType { get; }
}

public class WwiseAcousticTextureReference : WwiseObjectReference {
	public override WwiseObjectType WwiseObjectType => WwiseObjectType.AcousticTexture;
}

public class WwiseAuxBusReference : WwiseObjectReference {
	public override WwiseObjectType WwiseObjectType => WwiseObjectType.AuxBus;
}

public class WwiseBankReference : WwiseObjectReference {
	public override WwiseObjectType WwiseObjectType => WwiseObjectType.Soundbank;
}

namespace AK.Wwise {
	[Serializable]
	public abstract class BaseType {
		public abstract WwiseObjectReference ObjectReference { get; set; }
		public abstract WwiseObjectType WwiseObjectType { get; }

		public virtual string Name => ObjectReference ? ObjectReference.DisplayName : string.Empty;
		public uint Id => ObjectReference ? ObjectReference.Id : 0;

		public virtual bool IsValid() => ObjectReference ? true : false;
	}
}
