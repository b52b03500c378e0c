/*
 * A `DropItem` that acts after the pickup speech ends. A shard picks its pickup line from the
 * saved shard count, bumps the shard counter, updates the owl stat and unlocks the achievement at
 * three. The third shard also grants tablet 7. A plain tablet counts toward the tablet total
 * instead. Each frame it also fades the `fader` image's alpha.
 */
using UnityEngine;
using UnityEngine.UI;

//Truth Tablets are worldspace collectables.
//They will pop much like the seed collectables (like heart items, but not disappear)

public class TruthTablet : DropItem {

	public bool isShard;

	bool startedExposition;
	float textTimer;
	float fadeTimer;
	float endTimer;
	bool ended;

	public float maxFadeTime = 2;
	public float maxImageFadeTime = 2;

	public NPCCharacter exposition;
	public NPCCharacter pickupText;

	public Image fader;
	Color fadeColor = Color.white; 
	public Image expositionImage;


	float scale = 1.0f;

	public Transform cameraTrack;
	Transform cameraTrackOld;

	float camPosTween;
	public float maxCamHeight;

	protected override void Start()
	{
		base.Start();
		if(pickupText && isShard){
			int shardCount = GameSave.GetSaveData().GetCountKey("truth_shard");
			Debug.Log("Shards: "+shardCount);
			if(shardCount == 0){
				pickupText.speech_id[0].id = "truth_shard_pickup1";
			}else if(shardCount == 1){
				pickupText.speech_id[0].id = "truth_shard_pickup2";
			}else{
				pickupText.speech_id[0].id = "truth_shard_pickup3";
			}
		}
	}


	protected override void endSpeech()
	{
		base.endSpeech();
		Debug.Log(" END SPEECH MARK");
		if(isShard){
			int shardCount = GameSave.GetSaveData().GetCountKey("truth_shard");
			// Read before this shard is added, so 2 means this is the third shard.
			if(shardCount >= 2){
				startExposition();
				GameSave.GetSaveData().AddToCountKey("truth_tablet_count",1);
				Inventory.instance.AddItem("truthtablet_7",1);
				// Same "drop_" key format `DropItem` checks, so a drop with `uniqueId`
				// "truthtablet_7" loads as collected.
				GameSave.GetSaveData().SetKeyState("drop_truthtablet_7",true); 
			}
			GameSave.GetSaveData().AddToCountKey("truth_shard",1);
			int tally = GameSave.GetSaveData().GetCountKey("truth_shard");
			AchievementControl.SetStatValue("stat_owls",tally);
			if(tally >= 3){
				AchievementControl.UnlockAchievement("ach_owls");
			}
			
			GameSave.GetSaveData().Save();
			
			
		}else{
			startExposition();
			GameSave.GetSaveData().AddToCountKey("truth_tablet_count",1);
		}
	}

	private void startExposition(){
	}

	float fadeTime;
	bool fadeIn,fadeOut;
	/// <summary>
	/// `fadeIn` lowers alpha to 0 and `fadeOut` raises it to 1, each over `fadeTime` seconds.
	/// `fadeIn` wins if both are set. The colour is written every frame, so `fader` must be
	/// assigned.
	/// </summary>
	private void updateInternalFade(){
		if(fadeIn){
			if(fadeColor.a >0){
				fadeColor.a -= Time.deltaTime/fadeTime;
				if(fadeColor.a <= 0){
					fadeColor.a = 0;
					fadeIn = false;
				}
			}
		}else if(fadeOut){
			if(fadeColor.a < 1){
				fadeColor.a += Time.deltaTime/fadeTime;
				if(fadeColor.a >=1){
					fadeColor.a = 1;
					fadeOut = false;
				}
			}
		}
		fader.color = fadeColor;

	}

	private void doFadeOut(float t){
		fadeTime = t;
		fadeOut = true;
	}
	private void doFadeIn(float t){
		fadeTime = t;
		fadeIn = true;
	}

	protected override void Update(){
		base.Update();
		updateInternalFade();
	}

	/// <summary>
	/// Holds the image for `maxImageFadeTime` and fades to opaque over `maxFadeTime`.
	/// </summary>
	private void endAll(){
		ended = true;
		endTimer = maxImageFadeTime;
		doFadeOut(maxFadeTime);
	}

	void updateDissolve(){
		// Follows the fader's alpha, from 0 to 1.
		dissolve = fadeColor.a;
	}

	float dissolve;
	public AnimationCurve dissolveCurve;

	float expositionTimer;

	bool finalEnd;
	float finalTimer;
}
