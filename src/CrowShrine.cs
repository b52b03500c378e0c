/*
 * Runs a shrine's lighting sequence. `StartLightFade` dims the room lights and blends ambient
 * light toward `glowAmbience`. `StartGlow` plays a sound, marks the player inside and triggers the
 * heart container item. While inside, `Update` ramps the eye colour and the shrine glow and cutoff
 * along their curves. `EndShrine` fades the glow out quickly and restores the lights and ambient
 * over one second while releasing the camera focus. If the key is already unlocked at start, the
 * shrine appears finished: the eyes are lit, the NPC is removed and the animator controller is
 * swapped. The eye colours go through `sharedMaterial`, so every renderer sharing that material
 * changes too.
 */
using UnityEngine;

public class CrowShrine : MonoBehaviour {

	public MeshRenderer[] eyes;
	public Color glowColor;
	Color preAmbience;
	public Color glowAmbience;
	public float glowIntensity = 2.0f;

	public AnimationCurve glowCurve;
	private float tween = 0;
	float glowTime = 1.0f;

	bool inside = false;
	public MeshRenderer shrine;
	public Light[] roomLights;
	public float preCollectTime = 2.0f;

	float[] intensityStart;
	float[] intensityEnd;
	float sinePower = 0.2f;

	/// <summary>
	/// Starts at 1 so no dimming runs until `startPreCollectAnimation` resets it to 0.
	/// </summary>
	float preCollectTween = 1.0f;
	private bool finished;

	BaseKey theKey;
	CameraFocusObject camFocus;

	public Animator anim;
	public RuntimeAnimatorController animControl;

	Item_HeartContainer item;

	void Start () {
		theKey = GetComponentInChildren<BaseKey>();
		item = GetComponentInChildren<Item_HeartContainer>();
		glowColor.a = 0;
		eyes[0].sharedMaterial.SetColor("_Color",glowColor);
		eyes[0].sharedMaterial.SetColor("_EmissionColor",glowColor*0);
		shrine.material.SetFloat("_Glow",0);
		shrine.material.SetColor("_GlowColor",glowColor);
		shrine.material.SetFloat("_Cutoff",1);

		intensityStart = new float[roomLights.Length];
		intensityEnd = new float[roomLights.Length];
		for(int i =0;i<intensityStart.Length;i++){
			if(roomLights[i]){
			intensityStart[i] = roomLights[i].intensity;
			// These 10% targets are only placeholders; `startPreCollectAnimation` recaptures the
			// current intensities and uses 40% instead.
			intensityEnd[i] = roomLights[i].intensity * 0.1f;
			}
		}
		camFocus = GetComponentInChildren<CameraFocusObject>();

		if(theKey != null && theKey.IsUnlocked(true)){
			glowColor.a = 1;
			if(camFocus){ camFocus.enabled = false;}
			eyes[0].sharedMaterial.SetColor("_Color",glowColor);
			eyes[0].sharedMaterial.SetColor("_EmissionColor",glowColor);
			NPCCharacter npc = GetComponentInChildren<NPCCharacter>();
			if(npc){
				Destroy(npc.gameObject);
			}
			anim.runtimeAnimatorController = animControl;
		}
	}

	public void StartLightFade(){
		startPreCollectAnimation();
	}

	public void StartGlow(){
		SoundEngine.Event("CrowShrineGlow",gameObject);
		inside = true;
		if(item){
			item.Trigger();
		}
	}

	float sineValue;
	float lineGlow;
	public AnimationCurve lineGlowCurve;
	void Update () {
		updatePreCollectAnimation();
		turnOnLights();

		// Wraps at 2π, which gives a pulse period of 2π/1.5, about 4.2 seconds.
		sineValue += Time.deltaTime * 1.5f;
		if(sineValue > Mathf.PI*2){
			sineValue -= Mathf.PI*2;
		}
		if(inside){
			if(lineGlow < 1.0f){
				// Grows at half the rate of `tween`, so the cutoff curve takes 2 seconds when
				// `glowTime` is 1.
				lineGlow += Time.deltaTime/(glowTime*2);
			}
			if(tween < 1.0f){
				tween += Time.deltaTime/glowTime;
			}else{
				tween = 1.0f;
			}
			glowColor.a = glowCurve.Evaluate(tween);
			eyes[0].sharedMaterial.SetColor("_Color",glowColor);
			// Emission scale is the curve value times `glowIntensity` ± `sinePower`. With the
			// defaults it pulses between 1.8 and 2.2 times the colour.
			eyes[0].sharedMaterial.SetColor("_EmissionColor",glowColor*glowCurve.Evaluate(tween)*(glowIntensity+Mathf.Sin(sineValue)*sinePower));
			shrine.material.SetFloat("_Glow",glowColor.a);
			shrine.material.SetFloat("_Cutoff",lineGlowCurve.Evaluate(lineGlow));
		}else{
			if(tween >0.0f){
				// Outside, the glow drains at 4 per second, so a full glow clears in a quarter
				// second.
				tween -= Time.deltaTime*4;
			}else{
				tween = 0.0f;
			}
			glowColor.a = tween;
			shrine.material.SetFloat("_Glow",glowColor.a);
		}
	}

	float finTween;

	private void OnTriggerEnter(Collider other) {
		other.CompareTag("Player");
	}

	private void OnTriggerExit(Collider other) {
		other.CompareTag("Player");
	}

	public void EndShrine(){
		finished = true;
		inside = false;
	}
	
	private void startPreCollectAnimation(){
		// The ambient light captured here is the value `turnOnLights` fades back to later.
		preAmbience = RenderSettings.ambientLight;
		preCollectTween = 0.0f;	
		for(int i =0;i<intensityStart.Length;i++){
			if(roomLights[i]){
			intensityStart[i] = roomLights[i].intensity;
			intensityEnd[i] = roomLights[i].intensity * 0.4f;
			}
		}
	}

	private void updatePreCollectAnimation(){
		if(preCollectTween < 1.0f){
			// Runs from 0 to 1 over `preCollectTime` seconds, 2 by default, lerping each light
			// from its captured intensity to 40% of it.
			preCollectTween += Time.deltaTime/preCollectTime;
			RenderSettings.ambientLight = Color.Lerp(preAmbience,glowAmbience,preCollectTween);
			for(int i = 0; i < roomLights.Length;i++){
				if(roomLights[i]){
					roomLights[i].intensity = Mathf.Lerp(intensityStart[i],intensityEnd[i],preCollectTween);
				}
			}
		}
	}

	private void turnOnLights(){
		if(finished){
			if(finTween < 1.0f){
				// Camera focus strength falls from 0.6 to 0 as `finTween` rises at 1 per second.
				// The lights and ambient return to their pre-dimming values over the same second.
				if(camFocus){camFocus.strength = 0.6f * (1.0f-finTween);}
				finTween += Time.deltaTime;
				for(int i = 0; i < roomLights.Length;i++){
					if(roomLights[i]){
						roomLights[i].intensity = Mathf.Lerp(intensityEnd[i],intensityStart[i],finTween);
					}
				}
				RenderSettings.ambientLight = Color.Lerp(glowAmbience,preAmbience,finTween);
			}
		}
	}
	private void forceLightsOn(){
		for(int i = 0; i < roomLights.Length;i++){
			roomLights[i].intensity = Mathf.Lerp(intensityEnd[i],intensityStart[i],1);
		}
		RenderSettings.ambientLight = Color.Lerp(glowAmbience,preAmbience,1);
	}
}
