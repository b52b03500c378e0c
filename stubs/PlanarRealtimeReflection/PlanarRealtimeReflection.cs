// Stand-in for PlanarRealtimeReflection (planar reflection script, game-modified copy): keeps the game's reflection switch and the reflection strength; renders nothing.
using UnityEngine;

public class PlanarRealtimeReflection : MonoBehaviour {
	// The game's options switch for reflections.
	public static bool configReflections = true;

	public float reflectionValue = 1f;

	public static void SetGameConfigReflections(bool value) {
		configReflections = value;
	}

	public void SetReflectionValue(float value) {
		reflectionValue = value;
	}
}
