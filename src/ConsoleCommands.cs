/*
 * Public command methods called from a developer console, plus a noclip mode toggled by the 7 key.
 * Commands reach game state through static instances such as PlayerGlobal, Inventory and GameSave.
 * Noclip hides the player object and moves it by input each physics step; leaving it needs a
 * raycast landing point, so it can fail and stay on.
 */
using UnityEngine;

public class ConsoleCommands : MonoBehaviour {

	/// <summary>
	/// Starts true, so the first ToggleUI call hides the cursor.
	/// </summary>
	private bool showCursor = true;
	private bool showSoundEventsToggle = false;

	private bool noclipMode = false;

	void Start(){
		
	}

	public void ShowSoundEvents()
	{
		// Odd calls pass this component to ShowSoundEvents, even calls pass null.
		showSoundEventsToggle = !showSoundEventsToggle;
		if (showSoundEventsToggle) SoundEngine.ShowSoundEvents(this);
		else SoundEngine.ShowSoundEvents(null);
	}

	public void UnlockKey(string id){
		GameSave.GetSaveData().SetKeyState(id,true,false);
	}

	public void spawn(string name){
		GameConsole.Log("Spawning: "+name);

	}

	public void printCoords(string objName){
		GameObject obj = GameObject.Find(objName);
		if (obj){
			GameConsole.Log ("Coords: "+obj.transform.position);
		}
	}

	public void loadScene(string sceneName){
		GameSceneManager.LoadSceneFadeOut(sceneName,0.1f);
		DoorTrigger.currentTargetDoor = "_debug";
	}

	public void print(string thing){
		// For example "Player.Damageable.health" splits into object name, component type name and
		// public field name; fewer than three parts does nothing, extra parts are ignored.
		string[] args = thing.Split('.');

		if (args.Length > 2){
			GameObject obj = GameObject.Find(args[0]);
			if (obj){
				Component comp = obj.GetComponent(args[1]);
				if (comp){
					// args[2] must name a public field whose value is non-null.
					GameConsole.Log(comp.GetType().GetField(args[2]).GetValue(comp).ToString());
				}
			}
		}
	}

	public void fullHeal(){
		GameObject obj = PlayerGlobal.instance.gameObject;
		Damageable dmg = obj.GetComponent<Damageable>();
		if (dmg)
			dmg.HealToFull();
	}

	public void SwitchEnchant(string id)
	{
	}

	public void NoClipMode(){
		noclipMode = true;
		PlayerGlobal.instance.gameObject.SetActive(false);
	}

	public void ToggleUI(){
		showCursor = !showCursor;
		Cursor.visible = showCursor;
		UI_Control.instance.HideUI_Debug();
	}

	/// <summary>
	/// Remember whether 7 was held on the previous physics step, so a held key counts as one press.
	/// </summary>
	bool buttonDown = false;
	bool buttonDown2 = false;

	void FixedUpdate(){
		bool buttonPressed = false;
		if (Input.GetKey(KeyCode.Alpha7)){
			if (!buttonDown){
				buttonPressed = true;
				buttonDown = true;
			}
		} else {
			buttonDown = false;
		}


		if (noclipMode){
			if (buttonPressed){
				EndNoClip();
				return;
			}
			// Input under 0.1 is ignored; otherwise the player moves 2 units per step, e.g. 100
			// units a second at 50 steps per second, and the camera is snapped to it.
			Vector3 dir = Buttons.LocalAxis3();
			if (dir.magnitude > 0.1f){
				PlayerGlobal.instance.SetPosition (
					PlayerGlobal.instance.transform.position + (dir*2f));
				CameraMovementControl.instance.SetPosition(PlayerGlobal.instance.transform.position);
			}
		} else if (buttonPressed){
			NoClipMode();
		}
	}

	public void RestartGame(){
		if (GameSceneManager.instance) GameSceneManager.instance.Restart(1.0f);
	}

	public void EndNoClip(){
		// With no landing point the player stays hidden and noclip stays on, so pressing 7 again
		// retries.
		if (spawnRaycast()){
			noclipMode = false;
			PlayerGlobal.instance.gameObject.SetActive(true);
		}
	}
	bool spawnRaycast(){
		// Outside a room, take the first hit on any layer along the camera's forward ray.
		if (GameRoom.currentRoom == null){
			RaycastHit hit;
			if (Physics.Raycast( PlayerGlobal.GetCamera().transform.position,
								PlayerGlobal.GetCamera().transform.forward, out hit)){
				PlayerGlobal.instance.SetPosition(hit.point);
				return true;
			}
		} else {
			RaycastHit[] hits = Physics.RaycastAll( PlayerGlobal.GetCamera().transform.position,
								PlayerGlobal.GetCamera().transform.forward,5000.0f,Globals.instance.solidLayers);
			Vector3 best = Vector3.zero;
			bool foundAny = false;
			float bestDist = 999999f;
			// RaycastAll gives hits in no set order, so scan for the nearest one inside the
			// current room; hits at 12 outside and 30 inside pick the one at 30.
			for (int i=0;i<hits.Length;i++){
				if (hits[i].collider != null){
					
					if (GameRoom.currentRoom.PointInsideRoom(hits[i].point)){
						foundAny = true;
						if (hits[i].distance < bestDist){
							best = hits[i].point;
							bestDist = hits[i].distance;
						}
					}
				}
			}
			if (foundAny){
				GameRoom.currentRoom.debugForceExitRoom();
				PlayerGlobal.instance.SetPosition(best);
				return true;
			}
		}
		return false;
	}

	public void ShowString(string str){
		DebugText.Print(str);
	}

	public void AddSouls(int value){
		Inventory.instance.AddItem("currency",value,true);

	}

	public void ToggleGodMode(){
		PlayerGlobal.instance.ToggleGodMode();
	}

	public void ToggleBigDPS(){
		PlayerGlobal.instance.ToggleBigDmgMode();
	}

	public void AddItem(string id){ 
		Inventory.instance.AddItem(id,1,true); 
		PlayerGlobal.instance.CheckUpgrades();}

	public void Save(){
		GameSave.GetSaveData().Save();
	}
	public void Load(){
		GameSave.GetSaveData().Load(true);
	}

	public void ToggleNightMode(){
		LightNight.nightTime = !LightNight.nightTime;
	}

	public void ToggleJeffersonBackpack(){
		if (JeffersonBackpack.instance){
			if (JeffersonBackpack.backpackOn){
				JeffersonBackpack.instance.TurnOff();
			} else {
				JeffersonBackpack.instance.TurnOn();
			}
		}
	}

	public void StatUp(string id){
		// Caps the stack at 5: a count of 4 becomes 5, a count of 5 is left alone; GetItem must
		// return an item.
		if (Inventory.instance.GetItem(id).stackCount >= 5) return;
		Inventory.instance.AddItem(id,1,true);
	}
	public void StatDown(string id){
		InventoryItem item = Inventory.instance.GetItem(id);
		// Never consumes below zero.
		if (item.stackCount <= 0){ return; }
		Inventory.instance.ConsumeItem(item, 1, false);
	}

	public void LoadEmptyScene(){	
		// Unloads every scene but index 0, counting down, then frees unused assets; the
		// Single-mode load of _EMPTY replaces whatever is still loaded.
		for (int i = UnityEngine.SceneManagement.SceneManager.sceneCount-1; i > 0; i--) 
			UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync (UnityEngine.SceneManagement.SceneManager.GetSceneAt (i));
		Resources.UnloadUnusedAssets ();
		UnityEngine.SceneManagement.SceneManager.LoadScene("_EMPTY");
	}
}
