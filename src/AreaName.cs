/*
 * Fades every child TextMeshPro text in and out once, using unscaled time so the fade keeps
 * running while game time is paused. When a key is set, nothing happens until it reports unlocked.
 * After that the text waits `delay` seconds, fades alpha up over `fadeInTime`, holds for
 * `sustainTime`, then fades down over `fadeOutTime`. The static `lastShown` points at the most
 * recent instance to start.
 */
using UnityEngine;

public class AreaName : MonoBehaviour {

	public static AreaName lastShown;

	public BaseKey key;

	bool play = true;

	public float delay;

	float alpha;

	TMPro.TMP_Text[] renderers;

	public float fadeInTime;
	public float fadeOutTime;

	bool done;

	public float sustainTime = 4.0f;

	bool loaded;
	private void OnDestroy() {
		if(lastShown == this) lastShown = null;
	}

	void Start(){
		renderers = GetComponentsInChildren<TMPro.TMP_Text>();
		for(int i = 0; i<renderers.Length;i++){
			renderers[i].alpha = alpha;
		}
	}

	void Update(){
		// While either debug hide is active, the whole update is skipped, so all timers freeze.
		if(UI_Canvas.IsUIHiddenDebug()){ return;}
		if(UI_Control.instance && UI_Control.instance.IsHiddenDebug()){return;}
		if(key == null){
			updateNoKey();
		}else{
			updateWithKey();
		}
	}

	private void updateNoKey(){
		if(loaded){
			if(delay > 0){
				delay -= Time.unscaledDeltaTime;
			}else{
				if(done == false){
					if(alpha < 1){
						alpha += (Time.unscaledDeltaTime/(fadeInTime));
					}
					if(alpha >= 1) done = true;
				}else{
					if(sustainTime >0){
						sustainTime -= Time.unscaledDeltaTime;
					}else{
						if(alpha > 0){
							alpha -= (Time.unscaledDeltaTime/fadeOutTime);
						}
					}
				}
				for(int i = 0; i<renderers.Length;i++){
					renderers[i].alpha = alpha;
				}
			}
		}
		// The first qualifying frame only sets `loaded` and claims `lastShown`, so the fade starts
		// on the next frame.
		if(!loaded){ 
			loaded = true;
			lastShown = this;
		}
	}

	/// <summary>
	/// Jumps straight to the fade-out phase from the current alpha. For example, alpha 1 with the
	/// default 0.5 reaches 0 in half a second.
	/// </summary>
	public void ForceStop(float fadeT = 0.5f){
		delay = 0;
		done = true;
		sustainTime = 0;
		fadeOutTime = fadeT;
		if(lastShown == this) lastShown = null;
	}

	private void updateWithKey(){
		if(key.IsUnlocked()){
			updateNoKey();
		}
	}
}
