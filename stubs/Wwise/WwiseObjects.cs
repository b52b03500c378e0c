// Stand-in for the Wwise integration's object references (WwiseObjectType, WwiseObjectReference and its kinds, AK.Wwise.BaseType): a named Wwise object.
using System;
using UnityEngine;

public enum WwiseObjectType {
	AuxBus,
	Soundbank,
	AcousticTexture
}

[Serializable]
public abstract class WwiseObjectReference : UnityEngine.Object {
	public string objectName = "";
}

public class WwiseAcousticTextureReference : WwiseObjectReference {
}

public class WwiseAuxBusReference : WwiseObjectReference {
}

public class WwiseBankReference : WwiseObjectReference {
}

namespace AK.Wwise {
	[Serializable]
	public abstract class BaseType {
		public abstract WwiseObjectReference ObjectReference { get; set; }
		public abstract WwiseObjectType WwiseObjectType { get; }

		public virtual string Name => ObjectReference ? ObjectReference.objectName : string.Empty;

		public virtual bool IsValid() => ObjectReference ? true : false;
	}
}
