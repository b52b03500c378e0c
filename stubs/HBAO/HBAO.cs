// Stand-in for HBAO (horizon-based ambient occlusion image effect): keeps its settings; draws nothing.
using System;
using UnityEngine;

public class HBAO_Core : MonoBehaviour {
	[Serializable]
	public struct AOSettings {
		public Color baseColor;
	}

	public AOSettings aoSettings { get; set; }
}

public class HBAO : HBAO_Core {
}
