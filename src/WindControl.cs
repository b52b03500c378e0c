/*
 * The scene's wind, reached through the static instance: it blows along this object's forward
 * direction with windStrength, which LightNight blends between its day and night values.
 */
using UnityEngine;

public class WindControl : MonoBehaviour {
	public static WindControl instance;

	public float windStrength = 1f;

	void Awake() {
		instance = this;
	}

	void OnDestroy() {
		if(instance == this) {
			instance = null;
		}
	}
}
