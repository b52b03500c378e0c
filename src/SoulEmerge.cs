/*
 * Plays a death-to-soul sequence once StartCutscene is called. The body's renderers glow brighter
 * until a threshold spawns the soul prefab. The body glow then fades while the soul grows, rises
 * along raiseCurve and increases its camera focus strength. Near the top of the rise the screen
 * fades to white. A second later the SoulAbsorbCutscene object is activated, the screen fades back
 * in, the soul is destroyed and this object's parent is deactivated.
 */
using UnityEngine;

public class SoulEmerge : MonoBehaviour {

	public GameObject rendererParent;
	Renderer[] renderers;

	// Use this for initialization
	void Start () {
		if (rendererParent)
			renderers = rendererParent.GetComponentsInChildren<Renderer> ();
	}

	bool started = false;
	public AnimationCurve raiseCurve;
	public float raiseTime = 5f;
	public float maxHeight = 10f;
	float timer = 0f;
	Vector3 spawnPoint;

	float deathGlow = 5f;
	float soulGlow = 20f;

	// Update is called once per frame
	void Update () {
		if (started) {
			deathCutscene ();
		}
	}

	public void StartCutscene(){
		started = true;
		Debug.Log ("START DEATH/SOUL CUTSCENE");
	}

	public SoulAbsorbCutscene cutSceneReference;
	float cutsceneTimer = 0f;
	MeshRenderer[] soulRenderers;
	CameraFocusObject soulFocus;
	float soulScale = 0f;
	bool startFade = false;

	void deathCutscene(){
		if (!spawnedSoul) {
			// The glow climbs at 150 per second from 5, so it reaches 200 after 1.3 s. The shaders
			// receive a quarter of the value.
			deathGlow += Time.deltaTime * 150f;
			if (renderers != null) {
				for (int i = 0; i < renderers.Length; i++) {
					renderers [i].material.SetFloat ("_Glow", deathGlow * 0.25f);
				}
			}
			if (deathGlow >= 200f) {
				spawnSoul ();
			}
		} else {
			if (soulObject != null) {
				if (deathGlow > 0f) {
					deathGlow -= Time.deltaTime * 200f;
					if (renderers != null) {
						for (int i = 0; i < renderers.Length; i++) {
							renderers [i].material.SetFloat ("_Glow", deathGlow * 0.25f);
						}
					}
				} else {
					deathGlow = 0f;
				}
				if (soulObject != null) {
					// The scale eases toward 1 exponentially, which gives a final size of 3 units.
					soulScale = Mathf.Lerp (soulScale, 1f, Time.deltaTime * 1f);
					soulObject.transform.localScale = Vector3.one * 3f * soulScale;
				}
				if (timer < 1f) {
					// The white fade starts once, at 80% of the rise.
					if (timer > 0.8f && !startFade) {
						startFade = true;
						ScreenFade.instance.SetColor (Color.white, false);
						ScreenFade.instance.FadeOut (1.5f);
					}
					updateSoulGlow (0.5f);
					// The timer is normalized by raiseTime, so the default rise lasts 5 s.
					timer += Time.deltaTime / raiseTime;
					soulObject.transform.position = spawnPoint + Vector3.up * raiseCurve.Evaluate (timer) * maxHeight;
					soulFocus.strength = timer * 0.7f;
				} else {
					if (cutsceneTimer < 1f) {
						// With multiplier 100 the soul glow grows at 10000 per second, against 50
						// per second during the rise.
						updateSoulGlow (100f);
						cutsceneTimer += Time.deltaTime;
						if (cutsceneTimer >= 1f) {
							cutSceneReference.gameObject.SetActive (true);
							// Disabling this component stops Update, and deactivating the parent
							// removes the body.
							enabled = false;
							ScreenFade.instance.SetColor (Color.white, false);
							ScreenFade.instance.FadeIn (1f);
							Destroy (soulObject);
							transform.parent.gameObject.SetActive (false);
						}
					}
				}
			}
		}
	}

	void updateSoulGlow(float multi){
		if (soulRenderers != null) {
			soulGlow += Time.deltaTime * multi * 100f;
			for (int i = 0; i < soulRenderers.Length; i++) {
				soulRenderers [i].material.SetFloat ("_MainGlow", soulGlow * 0.25f);
			}
		}
	}

	bool spawnedSoul = false;
	public GameObject soulPrefab;
	public Transform soulOrigin;
	GameObject soulObject;

	void spawnSoul(){
		if (!spawnedSoul) {
			spawnedSoul = true;
			soulObject = Instantiate (soulPrefab, soulOrigin.position, Quaternion.identity);
			soulObject.transform.localScale = Vector3.zero;
			spawnPoint = soulOrigin.position;
			soulFocus = soulObject.GetComponent<CameraFocusObject> ();
			soulRenderers = soulObject.GetComponentsInChildren<MeshRenderer> ();
		}
	}
}
