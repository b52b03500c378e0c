// Stand-in for HBAO (horizon-based ambient occlusion image effect): keeps its settings; draws nothing.
using System;
using UnityEngine;

public class HBAO_Core : MonoBehaviour {
	[Serializable]
	public struct AOSettings {
		public float radius;
		public float intensity;
		public Color baseColor;
	}

	[SerializeField]
	AOSettings m_AOSettings = new AOSettings { radius = 0.8f, intensity = 1f, baseColor = Color.black };

	public AOSettings aoSettings {
		get { return m_AOSettings; }
		set { m_AOSettings = value; }
	}
}

public class HBAO : HBAO_Core {
}
