/*
 * Switches the scene between day and night from the static nightTime flag, changing lights,
 * ambient colour, camera background, water alpha, wind, the sound state and which objects,
 * characters and weather effects are active. Awake sets object visibility right away. Update waits
 * out initTimer, then init records the day baselines once and applies the current mode. After
 * that, Update compares nightTime with oldNightMode every frame and calls SetNightMode when they
 * differ, so other code only has to flip the flag through SetNightState. nightTween, which every
 * blend uses, is only ever set to 0 or 1, so each blend picks one end and never fades.
 */
using UnityEngine;

public class LightNight : MonoBehaviour
{
	/// <summary>
	/// Static, so it can be set before this component exists and keeps its value when this object
	/// is destroyed; Update picks up a change by comparing it with oldNightMode.
	/// </summary>
	public static bool nightTime = false;
	public AnimationCurve curve;
	public Light daytimeLight;
	public Light nightLight;
	private Light currentLight;
	private float dayWindStrength = 0;
	public float fadeTime = 1.0f;
	/// <summary>
	/// Is 0 for day and 1 for night. SetNightMode sets only these two values, so every Lerp that
	/// reads it returns one endpoint.
	/// </summary>
	private float nightTween = 0;
	public Color nightAmbience;
	private Color dayAmbience;
	private Quaternion dayRotation;
	private float dayIntensity;
	private Color dayColor;
	private float dayShadowIntensity;
	private Quaternion nightRotation;
	private float nightIntensity;
	private Color nightColor;
	private float nightShadowIntensity;
	public MeshRenderer[] waterMeshes;
	public float dayWaterAlpha;
	public float nightWaterAlpha;
	private Color camClearColorDay;
	public Color camClearColorNight;
	public GameObject[] weatherParticles;
	public GameObject[] weatherParticlesNight;
	/// <summary>
	/// Is the mode last applied by SetNightMode; a difference from nightTime triggers a reapply in
	/// Update.
	/// </summary>
	private bool oldNightMode = false;
	public float nightWindStrength = 0.05f;

	public GameObject[] dayTimeObject;
	public GameObject[] nightTimeObject;
	public GameObject[] dayTimeNPCs;
	public GameObject[] nightTimeNPCs;
	public GameRoom outsideRoom;

	public static LightNight instance = null;

	/// <summary>
	/// Returns the flag to day only; instance and the scene are left alone until Update notices the
	/// change.
	/// </summary>
	public static void Reset() {
		nightTime = false;
	}

	public static void SetNightState(bool value) {
		Debug.Log("Set Night State: " + value.ToString());
		nightTime = value;
	}

	/// <summary>
	/// Sets the day and night object lists from the flag before the delayed init runs, so the right
	/// set is active from the first frame.
	/// </summary>
	void Awake() {
		instance = this;
		updateObjects();
	}

	void OnDestroy() {
		if(instance == this) {
			instance = null;
		}
	}

	/// <summary>
	/// Makes init wait until the first Update whose deltaTime uses this up, usually one frame,
	/// before reading EnvironmentMeshControl, WindControl and the camera.
	/// </summary>
	float initTimer = 0.01f;

	void Start() {
		
	}

	private bool didInit = false;

	private float changeTimer;

	/// <summary>
	/// Runs once. It must capture dayAmbience, dayWindStrength and camClearColorDay before
	/// SetNightMode, because every later day blend goes back to those values.
	/// </summary>
	void init() {
		if(!didInit) {
			didInit = true;

			if(nightLight) {
				nightLight.gameObject.SetActive(false);
			}
			if(EnvironmentMeshControl.instance) {
				dayAmbience = EnvironmentMeshControl.instance.defaultSceneAmbientLight;
			} else {
				dayAmbience = RenderSettings.ambientLight;
            }
			if(daytimeLight != null) {
				dayRotation = daytimeLight.transform.rotation;
				dayIntensity = daytimeLight.intensity;
				dayShadowIntensity = daytimeLight.shadowStrength;
				dayColor = daytimeLight.color;
			}
			if(nightLight != null) {
				nightRotation = nightLight.transform.rotation;
				nightIntensity = nightLight.intensity;
				nightShadowIntensity = nightLight.shadowStrength;
				nightColor = nightLight.color;
			}
			if(WindControl.instance) {
				dayWindStrength = WindControl.instance.windStrength;
			}
			// The camera's starting background is kept as the day clear colour that doChange
			// blends toward.
			camClearColorDay = PlayerGlobal.GetCamera().backgroundColor;

			if(nightTime) {
				nightTween = 1.0f;
				if(WindControl.instance) {
					WindControl.instance.windStrength = Mathf.Lerp(dayWindStrength, nightWindStrength, nightTween);
				}
			}
			SetNightMode(nightTime);
		}
	}

	/// <summary>
	/// Applies the whole mode at once: shader globals, the active light, ambient, camera, water,
	/// object lists, weather, wind and the sound state, and ends by calling doChange.
	/// </summary>
	private void SetNightMode(bool value) {
		Shader.SetGlobalFloat("_Night", value ? 1f : 0f);

		Shader.SetGlobalColor("g_NightFadeColor", camClearColorNight.linear);

		changeTimer = 2.0f;
		if(value) {
			nightTween = 1.0f;
			if(daytimeLight) {
				daytimeLight.gameObject.SetActive(false);
			}
			if(nightLight) {
				nightLight.gameObject.SetActive(true);
			}
		} else {
			nightTween = 0.0f;
			if(daytimeLight) {
				daytimeLight.gameObject.SetActive(true);
			}
			if(nightLight) {
				nightLight.gameObject.SetActive(false);
			}
		}

		if(EnvironmentMeshControl.instance) {
			dayAmbience = EnvironmentMeshControl.instance.defaultSceneAmbientLight;
		}

		// With no current room, the scene's ambient colours are used. With a room, a room colour
		// whose alpha is above zero replaces the default, so alpha 0 means the room leaves it
		// unset.
		if(GameRoom.currentRoom == null) {
			RenderSettings.ambientLight = Color.Lerp(dayAmbience, nightAmbience, nightTween);
			Debug.Log("AmbientLight Set: " + RenderSettings.ambientLight);
		} else {
			Color dayCol = dayAmbience;
			Color nightCol = nightAmbience;
			if(GameRoom.currentRoom.ambientLightColor.a > 0) {
				dayCol = GameRoom.currentRoom.ambientLightColor;
			}
			if(GameRoom.currentRoom.ambientLightNightColor.a > 0) {
				nightCol = GameRoom.currentRoom.ambientLightNightColor;
			}
			RenderSettings.ambientLight = Color.Lerp(dayCol, nightCol, nightTween);
			Debug.Log("AmbientLight Set: " + RenderSettings.ambientLight);
		}

		// The room's void colours set the camera background, and the night void colour replaces
		// the fade colour set above.
		if(PlayerGlobal.GetCamera() && GameRoom.currentRoom != null) {
            
            PlayerGlobal.GetCamera().backgroundColor = Color.Lerp(GameRoom.currentRoom.voidColor, GameRoom.currentRoom.voidColorNight, nightTween);
			Shader.SetGlobalColor("g_NightFadeColor", GameRoom.currentRoom.voidColorNight.linear);
		}

		updateWater();

		for(int i = 0; i < dayTimeObject.Length; i++) {
			if(dayTimeObject[i] != null) {
				dayTimeObject[i].SetActive(!value);
			}
		}
		for(int i = 0; i < nightTimeObject.Length; i++) {
			if(nightTimeObject[i] != null) {
				nightTimeObject[i].SetActive(value);
			}
		}
		for(int i = 0; i < dayTimeNPCs.Length; i++) {
			if(dayTimeNPCs[i] != null) {
				dayTimeNPCs[i].SetActive(!value);
			}
		}
		for(int i = 0; i < nightTimeNPCs.Length; i++) {
			if(nightTimeNPCs[i] != null) {
				nightTimeNPCs[i].SetActive(value);
			}
		}
		for(int i = 0; i < weatherParticles.Length; i++) {
			if(weatherParticles[i] != null) {
				weatherParticles[i].SetActive(!value);
			}
		}
		for(int i = 0; i < weatherParticlesNight.Length; i++) {
			if(weatherParticlesNight[i] != null) {
				weatherParticlesNight[i].SetActive(value);
			}
		}
		if(WindControl.instance) {
			WindControl.instance.windStrength = Mathf.Lerp(dayWindStrength, nightWindStrength, nightTween);
		}
		// Recording nightTime here is what stops Update from calling SetNightMode again on the
		// next frame.
		oldNightMode = nightTime;
		if(nightTime) {
			SoundEngine.SetState("DayState", "Night", false);
		} else {
			SoundEngine.SetState("DayState", "Day", false);
		}
		// doChange repeats the ambient blend. In the outside room, or with no room, it also
		// overwrites the camera background set above with camClearColorDay or camClearColorNight.
		doChange();
	}

	/// <summary>
	/// Does the same object and character toggling as SetNightMode, without the lights, weather,
	/// wind or sound.
	/// </summary>
	void updateObjects() {
		bool value = nightTime;
		for(int i = 0; i < dayTimeObject.Length; i++) {
			if(dayTimeObject[i] != null) {
				dayTimeObject[i].SetActive(!value);
			}
		}
		for(int i = 0; i < nightTimeObject.Length; i++) {
			if(nightTimeObject[i] != null) {
				nightTimeObject[i].SetActive(value);
			}
		}
		for(int i = 0; i < dayTimeNPCs.Length; i++) {
			if(dayTimeNPCs[i] != null) {
				dayTimeNPCs[i].SetActive(!value);
			}
		}
		for(int i = 0; i < nightTimeNPCs.Length; i++) {
			if(nightTimeNPCs[i] != null) {
				nightTimeNPCs[i].SetActive(value);
			}
		}
	}

	float currentWaterAlpha;

	void updateWater() {
		// With nightTween at 0 or 1, this is exactly dayWaterAlpha or nightWaterAlpha.
		currentWaterAlpha = Mathf.Lerp(dayWaterAlpha, nightWaterAlpha, nightTween);
		for(int i = 0; i < waterMeshes.Length; i++) {
			if(waterMeshes[i] != null) {
				// Renderer.material gives each mesh its own material instance, so the alpha
				// changes only these renderers.
				waterMeshes[i].material.SetFloat("_MainAlpha", currentWaterAlpha);
				
			}
		}
    }

	void Update() {
		if(initTimer > 0) {
			initTimer -= Time.deltaTime;
			if(initTimer <= 0) {
				init();
			}
		} else {
			// Polls the flag every frame, so a change made by SetNightState or Reset is applied on
			// the next frame after init.
			if(oldNightMode != nightTime) {
				SetNightMode(nightTime);
			}
			if(changeTimer > 0) {
				changeTimer -= Time.deltaTime;
			}
		}
	}

	void doChange() {
		Color dayCol = dayAmbience;
		Color nightCol = nightAmbience;

		if(GameRoom.currentRoom != null) {
			if(GameRoom.currentRoom.ambientLightColor.a > 0) {
				dayCol = GameRoom.currentRoom.ambientLightColor;
			}
			if(GameRoom.currentRoom.ambientLightNightColor.a > 0) {
				nightCol = GameRoom.currentRoom.ambientLightNightColor;
			}
		}

		RenderSettings.ambientLight = Color.Lerp(dayCol, nightCol, nightTween);
		Debug.Log("AmbientLight Set: " + RenderSettings.ambientLight);

		if(GameRoom.currentRoom == outsideRoom || GameRoom.currentRoom == null) {
			PlayerGlobal.GetCamera().backgroundColor = Color.Lerp(camClearColorDay, camClearColorNight, nightTween);
		}
		updateWater();
	}
}
