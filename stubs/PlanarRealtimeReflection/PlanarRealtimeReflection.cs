// Stand-in for PlanarRealtimeReflection (planar reflection script, game-modified copy): keeps the game's reflection switch; renders nothing.
using UnityEngine;

public class PlanarRealtimeReflection : MonoBehaviour {
	// The game's options switch for reflections.
	public static bool configReflections = true;

	public static void SetGameConfigReflections(bool value) {
		configReflections = value;
	}

	// The reflection's strength; with nothing rendered it changes nothing.
	public void SetReflectionValue(float value) {
	}
}
