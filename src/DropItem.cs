/*
 * A world pickup that the player triggers through `ButtonTarget`. `Trigger` updates the save
 * counters and achievements for seeds, soul bundles, trinkets and weapons. It then hides the
 * prompt, records the drop as collected under "drop_"+`uniqueId`, adds the item to the inventory
 * and saves. Without a speech NPC the visuals shrink and the object is destroyed. With one, input
 * is paused, the player turns toward the camera-facing angle and holds the item up while the FOV
 * zooms and the speech plays; input is restored once the speech finishes. Subclasses hook in
 * through `getPickedUp`, `updateZoom`, `endSpeech` and `endDestroy`.
 */
using System.Collections.Generic;
using UnityEngine;
using InControl;

//Drops spawn world objects which the player can interact with to receive rewards:
//Item pickups, seeds, currency, trinkets, weapons 
//and certain Achievements are tied to the number of drops

public class DropItem : ButtonTarget {

	public int quantity = 1;
	float timer = 1;
	public float heightOffset = 2;
	float finalTimer = 1.5f;

	public string itemId;

	ButtonPromptArea prompt;
	bool pickedUp;

	ParticleSystem particles;

	public string uniqueId;

	public string soundId;

	NPCCharacter speech;

	public Transform visuals;
	bool showSouls;

	PointOfInterest poi;
	Transform displayBone;
	bool doSpeech;

	bool shrink;

	bool playerSpin;
	Quaternion startPlayerRotation;
	private float angle;
	private float zoomValue;
	Vector3 itemRotationAxis = Vector3.up;
	public AnimationCurve zoomCurve;
	private float itemAngle;
	private float spinDelayTimer;
	private float angleTween;

	public string wwisePickUpJingle = "PickUpJingle";

	void Awake(){
		// Seeds already collected are removed in `Awake`, before they can join `activeSeedList`;
		// `Start` repeats the check for every item type.
		if(itemId == "seed" && uniqueId != ""){
			//Check if already removed
			if(GameSave.GetSaveData().IsKeyUnlocked("drop_"+uniqueId)){
				Destroy(gameObject);
			}else{
				Debug.Log("Seed: Added");
				if(activeSeedList != null){
					activeSeedList.Add(this);
				}
			}
		}
	}
	protected virtual void Start () {
		
		// An empty `uniqueId` is never saved, so such a drop reappears on every load.
		if(uniqueId != "" && GameSave.GetSaveData().IsKeyUnlocked("drop_"+uniqueId)){
			Destroy(gameObject);
		}else{
			prompt = GetComponentInChildren<ButtonPromptArea>();
			particles = GetComponentInChildren<ParticleSystem>();
			speech = GetComponentInChildren<NPCCharacter>();
			poi = GetComponentInChildren<PointOfInterest>();
		}
	}

	private void OnDestroy() {
		removeFromTrowelList();
	}

	private void removeFromTrowelList(){
		if(activeSeedList != null && activeSeedList.Contains(this)){
			activeSeedList.Remove(this);
		}
	}

	void saveCollected(){
		if(uniqueId != "") GameSave.GetSaveData().SetKeyState("drop_"+uniqueId,true);
	}

	/// <summary>
	/// Static, so it outlives scene loads; entries leave when a seed is picked up or destroyed.
	/// </summary>
	public static List<DropItem> activeSeedList = new List<DropItem>();

	public override void Trigger (){
		if(!pickedUp){
			if(itemId=="seed"){
				GameSave.GetSaveData().AddToCountKey("seed_total_collected",1);
				int seedCOWNT = GameSave.GetSaveData().GetCountKey("seed_total_collected");
				// The counter is incremented first, so the first seed ever collected reads 1 and
				// is the only one that plays its speech.
				if(seedCOWNT <= 1 && speech != null){
					doSpeech = true;
					transform.SetParent(null);
				}
				if(particles){
					particles.Stop();
				}
				removeFromTrowelList();
			}else if(itemId =="currency"){
				GameSave.GetSaveData().AddToCountKey("soul_bundles_collected",1);
				int cowunt = GameSave.GetSaveData().GetCountKey("soul_bundles_collected");

				// The first soul bundle plays its speech and shows the souls counter. Later
				// bundles only stop their particles.
				if(cowunt <= 1 && speech != null){
					doSpeech = true;
					showSouls = true;
					transform.SetParent(null);
				}else{
					if(particles){
						particles.Stop();
					}
				}
				

			}else if(speech != null){
				doSpeech = true;
				transform.SetParent(null);
			}

			// Matches any id containing "trinket". That includes "trinket_trowel", which also
			// unlocks its own achievement below.
			if(itemId.Contains("trinket")){
				GameSave.GetSaveData().AddToCountKey("trinket_collect_count",1);
				int trinketCount = GameSave.GetSaveData().GetCountKey("trinket_collect_count");
				AchievementControl.SetStatValue("stat_trinkets",trinketCount);
				if(trinketCount>=24){
					AchievementControl.UnlockAchievement("ach_shiny");
				}
			}
			if(itemId=="daggers" || itemId=="umbrella"|| itemId=="hammer" || itemId=="sword_heavy"){
				GameSave.GetSaveData().AddToCountKey("weapon_count",1);
				int weaponCount = GameSave.GetSaveData().GetCountKey("weapon_count");
				AchievementControl.SetStatValue("stat_weapons",weaponCount);
				if(weaponCount >= 4){
					AchievementControl.UnlockAchievement("ach_weapons");
				}
			}
			if(itemId=="trinket_trowel"){
				AchievementControl.UnlockAchievement("ach_pothead");
			}
			// With no speech, `speech` is nulled so `Update`'s ending branch starts right away.
			// Scale drops to 0 in 0.25 seconds and the object is destroyed after `finalTimer`'s
			// 1.5 seconds.
			if(doSpeech == false){
				speech = null;
				shrink = true;
			}else{
				SoundEngine.Event(wwisePickUpJingle,gameObject);
				PlayerGlobal.instance.PauseInput_Cutscene();
				PlayerGlobal.instance.PlayAnimTrigger("pickupitem");
				PlayerGlobal.instance.SetPickingUpItem(true);
			}

			if(poi) poi.gameObject.SetActive(false);
			// Needs the `ButtonPromptArea` child that `Start` looked up.
			Destroy(prompt.gameObject);
			base.Trigger();

			getPickedUp();
			saveCollected();

			if(soundId != ""){
				SoundEngine.Event(soundId,gameObject);
			}
			Inventory.instance.AddItem(itemId,quantity);
			GameSave.SaveGameState();
		}
	}
	protected virtual void getPickedUp(){
		pickedUp = true;
	}

	protected virtual void Update () {
		if(pickedUp){
			if(doSpeech){
				displayBone = PlayerGlobal.instance.GetWeaponBone();

				//Spin player
				if(PlayerGlobal.instance.CanSpin()){
					PlayerGlobal.instance.SetCanSpin(false);

					playerSpin = true;
					startPlayerRotation = PlayerGlobal.instance.transform.rotation;
					angle = startPlayerRotation.eulerAngles.y;

					speech.Trigger(); 
				}else{
					if(zoomValue < 1.0f){
						zoomValue += Time.deltaTime*0.1f;
						updateZoom();
					}
					if(displayBone){
						visuals.transform.position = displayBone.position;
					}
					visuals.transform.localScale = Vector3.one*0.25f;
				}
				if(playerSpin){
					if(spinDelayTimer >0){
						spinDelayTimer -= Time.deltaTime;
					}else{
						Vector3 cookyPos = PlayerGlobal.instance.transform.position - PlayerGlobal.GetCamera().transform.position;
						if(zoomValue < 1.0f){
							zoomValue += Time.deltaTime*2;
						}
						itemAngle += Time.deltaTime*90;
						visuals.transform.rotation = Quaternion.AngleAxis(itemAngle,itemRotationAxis);
						updateZoom();
						cookyPos.Normalize();
						// Yaw of the camera-to-player direction plus 10 degrees; the player is
						// turned toward this angle.
						float cookyAngle = Mathf.Atan2(cookyPos.x,cookyPos.z)*Mathf.Rad2Deg + 10;

						if(angleTween < 1.0f){
							// Rises at 100 per second, so the turn completes in about a hundredth
							// of a second.
							angleTween += Time.deltaTime/0.01f;
						}
						angle = Mathf.LerpAngle(startPlayerRotation.eulerAngles.y,cookyAngle,angleTween);

						PlayerGlobal.instance.SetRotation(Quaternion.Euler(0,angle,0));
						if(displayBone){
							visuals.transform.position = displayBone.position + Vector3.up*heightOffset;
						}
						visuals.transform.localScale = Vector3.one;
					}
					
				}
			}
			if(timer > 0 && shrink){
				timer -= Time.deltaTime*4;
				if(visuals){
					visuals.localScale = new Vector3(timer,timer,timer);
				}
			}
			if(showSouls){
				UICount.Show("SOULS");
			}
			// Once the speech is over, `finalTimer` runs 1.5 seconds, then the particles and
			// speech end and shrinking starts. The object is destroyed when both timers reach
			// zero.
			if(speech == null || speech.IsFinished()){
				if(finalTimer>0){
					finalTimer -= Time.deltaTime;
					if(finalTimer <= 0){
						if(particles) particles.Stop();
						if(doSpeech) endSpeech();
						showSouls = false;
						shrink = true;
					}
				}
				if(timer<=0 && finalTimer<=0) endDestroy();
			}

		}
	}

	protected virtual void updateZoom(){
		FovZoom.instance.Zoom(zoomCurve.Evaluate(zoomValue)*0.5f,1.0f);
	}

	protected virtual void endSpeech(){
		PlayerGlobal.instance.PlayAnimTrigger("endanim");
		PlayerGlobal.instance.UnPauseInput_Cutscene();
		doSpeech = false;
	}

	protected virtual void endDestroy(){
		Destroy(gameObject);
	}
}
