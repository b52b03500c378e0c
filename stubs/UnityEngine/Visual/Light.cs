// Stand-in for UnityEngine.Light (engine lighting): keeps its settings; lights nothing.
namespace UnityEngine {
	public sealed class Light : Behaviour {
		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public float spotAngle { get; set; } = 30f;
		public float shadowStrength { get; set; } = 1f;
		public LightShadows shadows { get; set; } = LightShadows.None;
		public Texture cookie { get; set; }
	}

	public enum LightShadows { None }
}
