/*
 * A shrine reward that the player triggers. `Trigger` rebuilds the NPC's speech as one entry,
 * picked from the shard progress saved under `shard_id`, and shows the next shard in the UI.
 * `StartMainCutscene` swaps the world item for the UI item and starts that speech. `Flash` or
 * `Finished` then calls `SpeechComplete`, which grants stats on a completed set, saves the count,
 * unlocks the key and restores input. `Destroy` takes effect at the end of the frame, so the code
 * after it in `SpeechComplete` still runs.
 */
using UnityEngine;

public class Item_HeartContainer : ButtonTarget {

	public string unlockId;
	public string shard_id;

	public NPCCharacter speech;

	public GameObject uiItem3D;
	public GameObject worldItem;
	public GameObject[] uiShards;
	
	public Color flashColor;
	public float flashTime;

	MeshRenderer itemMesh;
	public float minGlow;
	public float maxGlow;

	Light theLight;

	bool finished;

	void Start () {
		itemMesh = worldItem.GetComponentInChildren<MeshRenderer>();

		theKey = GetComponent<BaseKey>();
		// An already unlocked key means the reward was taken, so the UI item is removed.
		if(theKey != null && theKey.IsUnlocked(true)){
			Destroy(uiItem3D.gameObject);
		}
	}

	BaseKey theKey;

	public override void Trigger()
	{
		base.Trigger();
		speech.speech_id = new NPCCharacter.SpeechKey[1];
		speech.speech_id[0] = new NPCCharacter.SpeechKey();

		if(uiShards !=null && uiShards.Length!=0){
			shardCount = GameSave.GetSaveData().GetCountKey(shard_id);
			// The total goes up before `checkAchievements` reads it, so this shard counts. It only
			// reaches the stat when `shard_id` is "heart_shard" or "arrow_shard".
			GameSave.GetSaveData().AddToCountKey(shard_id+"_total",1);
			checkAchievements();
			// A saved count at or above the shard slots wraps to 0. For example, a saved 2 shows
			// `uiShards[2]`, makes `shardCount` 3 and picks `shard_id`+"_3".
			if(shardCount >= uiShards.Length){
				shardCount = 0;
			}
			uiShards[shardCount].SetActive(true);
			shardCount++; 
			switch(shardCount){
				case 1:
					speech.speech_id[0].id = shard_id+"_1";
					break;
				case 2:
					speech.speech_id[0].id = shard_id+"_2";
					break;
				case 3:
					speech.speech_id[0].id = shard_id+"_3";
					break;
				case 4:
					speech.speech_id[0].id = shard_id+"_4";
					break;
			}
		}else{
			speech.speech_id[0].id = shard_id;
		}
		speech.speech_id[0].requiredKey = "";
		speech.speech_id[0].unlocks = "";
		speech.speech_id[0].responseList = new string[0];
		speech.speech_id[0].nextScript = new NPCCharacter[0];
		PlayerGlobal.instance.PauseInput_Cutscene();
	}

	private void checkAchievements(){
		int shardCount = GameSave.GetSaveData().GetCountKey("heart_shard_total");
		int arShardCount = GameSave.GetSaveData().GetCountKey("arrow_shard_total");
		int combi = shardCount + arShardCount;
		AchievementControl.SetStatValue("stat_shrines",combi);
		// At 16 or more combined heart and arrow shards, the shrines achievement unlocks.
		if(combi>=16){
			AchievementControl.UnlockAchievement("ach_shrines");
		}
	}

	/// <summary>
	/// Grants one more max health, or one more arrow charge, and sets `unlockId` when it is given.
	/// </summary>
	protected virtual void giveExtraStats(){
		if(giveHp){ 
			UIHealthEnergyBar.instance.SetPermanentHP(UIHealthEnergyBar.instance.GetMaxHealth()+1);
		}
		if(giveArrow){
			Debug.Log("GIVE ARROW CHARGE");
			GameSave.GetSaveData().AddToCountKey("extra_arrow_charges",1); 
			WeaponSwitcher.instance.Refresh();
			UIArrowChargeBar.instance.SetMaxChargeDelayed(); 
		}
		if(unlockId !=""){
			GameSave.GetSaveData().SetKeyState(unlockId,true);
		}
	}

	public bool giveHp;
	public bool giveArrow;

	int shardCount;

	protected void saveStats(){
		Debug.Log("Saving...: "+shardCount);
		GameSave.GetSaveData().SetCountKey(shard_id,shardCount);
		GameSave.GetSaveData().IncreaseCountKey("shrine_count",1);
		if(theKey){
			theKey.Unlock();
		}
	}

	public void StartMainCutscene(){
		uiItem3D.SetActive(true);
		worldItem.SetActive(false);

		PlayerGlobal.instance.SetAnimBool("get_item",true);

		speech.Trigger();
	}

	public void StartPreCutscene(){
	}

	public void Flash(){
		ScreenFade.instance.fadeColor = flashColor;
		ScreenFade.instance.FadeIn(flashTime);
		SoundEngine.Event("HealthPlantUse",gameObject);
		uiItem3D.SetActive(false);
		SpeechComplete();
	}
	
	public void SpeechComplete(){
		Destroy(uiItem3D);
		Destroy(gameObject);
		// A fourth shard completes the set. The count resets to 0 before `saveStats`, so the next
		// set starts fresh, and the extra stats are granted.
		if(shardCount >= 4){ 
		shardCount = 0;
			GameSave.GetSaveData().AddToCountKey(shard_id+"_complete",1);
			giveExtraStats();
		}
		saveStats();
		PlayerGlobal.instance.UnPauseInput_Cutscene();
	}

	public void Finished(){
		finished = true;
		PlayerGlobal.instance.SetAnimBool("get_item",false);
		uiItem3D.SetActive(false);
		SpeechComplete();
	}
}
