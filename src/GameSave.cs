/*
 * Keeps the player's progress in memory as a count dictionary, a flag dictionary, spawn ids and
 * weapon and arrow ids, and moves it to and from disk through the nested GameSaveData record.
 * Saving builds a fresh GameSaveData from that state and from the equipment, time and night
 * singletons, then writes a binary file, a rotating binary backup and a JSON copy. Loading reads
 * one file into saveData, and absorbLoadedData then clears both dictionaries and refills them,
 * pushing item counts into the inventory and re-equipping weapons. One static currentSave is
 * created on demand and shared. Anything set before a load is wiped by it.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

// SAVE HANDLING
public class GameSave
{
	/// <summary>
	/// Part of every file name: saveId "1" gives SAVEDATA/Save_1.sav, Save_1.json and
	/// Save_1_backupN.sav.
	/// </summary>
	public string saveId = "";
	/// <summary>
	/// The XML attributes only affect the XmlSerializer path; the binary and JSON paths write the
	/// fields by name.
	/// </summary>
	[System.Serializable]
	public class GameSaveData 
	{
		/// <summary>
		/// Holds only ids whose flag was true, because populateDataStructure drops false flags.
		/// </summary>
		[XmlArray("BoolKeys")]
		[XmlArrayItem("Key")]
		public List<string> boolKeys;
		[XmlArray("IntKeys")]
		[XmlArrayItem("Key")]
		public List<IntKey> intKeys;
		[XmlAttribute ("Scene")]
		public string spawnScene;
		[XmlAttribute ("Door")]
		public string spawnDoor;
		[XmlAttribute ("GameTime")]
		public float gameTime;
		[XmlAttribute ("MeleeWeapon")]
		public string weapon;
		[XmlAttribute ("RangedWeapon")]
		public string arrows;
		[XmlAttribute ("NightState")] 
		public bool night;
		 
		/// <summary>
		/// Indexes both lists directly, so it needs them non-null; LoadJSON, LoadXML and LoadBinary
		/// call it only after a successful load.
		/// </summary>
		public void Print()
		{
			Debug.Log ("GAMESAVE: bool keys: ");
			for (int i = 0; i < boolKeys.Count; i++) {
				Debug.Log (" - key[bool]: " + boolKeys[i]);
			}
			Debug.Log ("GAMESAVE: int keys: ");
			for (int i = 0; i < intKeys.Count; i++) {
				Debug.Log (" - key[int]: " + intKeys[i].id + " Value: " + intKeys[i].value);
			}
			Debug.Log ("GAMESAVE: spawnScene: " + spawnScene);
			Debug.Log ("GAMESAVE: spawnDoor: " + spawnDoor);
		}

		/// <summary>
		/// Null-checks the lists because writeErrorToDisk may print a saveData that was never
		/// loaded or saved, whose lists are still null.
		/// </summary>
		public string PrintLines()
		{
			string lines = "";
			lines += "GAMESAVE: bool keys: \n";
			for (int i = 0; boolKeys != null && i < boolKeys.Count; i++) {
				lines += " - key[bool]: " + boolKeys[i] + "\n";
			}
			lines += "GAMESAVE: int keys: \n";
			for (int i = 0; intKeys != null && i < intKeys.Count; i++) {
				lines += " - key[int]: " + intKeys[i].id + " Value: " + intKeys[i].value + "\n";
			}
			lines += "GAMESAVE: spawnScene: " + spawnScene + "\n";
			lines += "GAMESAVE: spawnDoor: " + spawnDoor + "\n";
			return lines;
		}
		
	}

	// Struct for storing an item id and quantity
	[System.Serializable]
	public struct IntKey
	{
		public string id;
		/// <summary>
		/// Count for id; absorbLoadedData also hands this value to the inventory when id is a known
		/// item.
		/// </summary>
		public int value;

		public IntKey(string i, int v){
			id = i;
			value = v;
		}
	}

	// Only lets the types of the save data structure through when reading binary saves
	private sealed class SaveDataBinder : SerializationBinder
	{
		/// <summary>
		/// Resolves each type named in the stream and throws for anything outside the save
		/// structure; LoadBinary catches that and treats it as a failed load.
		/// </summary>
		public override System.Type BindToType(string assemblyName, string typeName)
		{
			System.Type type = System.Type.GetType (typeName + ", " + assemblyName, false);
			if (type != null && isAllowedType (type)) {
				return type;
			}
			throw new SerializationException ("Unexpected type in save file: " + typeName);
		}

		/// <summary>
		/// Recurses through arrays and List&lt;T&gt;: List&lt;IntKey&gt; passes via IntKey and
		/// string[] via string, but a Dictionary&lt;string,int&gt; is rejected. IsPrimitive covers
		/// int, float and bool.
		/// </summary>
		private static bool isAllowedType(System.Type type)
		{
			if (type.IsArray) {
				return isAllowedType (type.GetElementType ());
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition () == typeof(List<>)) {
				return isAllowedType (type.GetGenericArguments () [0]);
			}
			return type == typeof(GameSaveData) || type == typeof(IntKey) || type == typeof(string) || type.IsPrimitive;
		}
	}

	/// <summary>
	/// Last snapshot written or read; its lists are null until then. GetNightState and GetGameTime
	/// read this, not live state.
	/// </summary>
	private GameSaveData saveData = new GameSaveData();

	public static GameSave currentSave;

	private string spawnScene;
	private string spawnId;
	/// <summary>
	/// Temporary spawn pair, preferred over spawnScene and spawnId while tempSpawn is true.
	/// </summary>
	private string spawnSceneT;
	private string spawnIdT;
	private bool tempSpawn = false;
	public string weaponId;
	public string arrowId;

	/// <summary>
	/// Not persisted, so every new GameSave starts at backup 0. It cycles 0 to 20: after writing
	/// backup 20 it becomes 21, which exceeds 20 and resets to 0, giving 21 backup files.
	/// </summary>
	private int backupNumber = 0;
	private const int maxBackupCount = 20;


	/// <summary>
	/// Set by every load attempt; absorbLoadedData uses it to decide whether to copy saveData or
	/// only reset.
	/// </summary>
	private bool didLoad = false;

	public Dictionary<string, int> countKeys = new Dictionary<string, int>();
	public Dictionary<string, bool> boolKeys = new Dictionary<string, bool>();

	// Constructing a new game save object
	public GameSave()
	{
	}

	public GameSave(string id)
	{
		saveId = id;
		
	}

	/// <summary>
	/// Replaces the shared save with an empty one whose saveId is "".
	/// </summary>
	public static GameSave CreateNewSave()
	{
		currentSave = new GameSave();
		return currentSave;
	}

	public static GameSave GetSaveData()
	{
		// Lazily creates the shared save on first use.
		if (currentSave == null) {
			return CreateNewSave();
		}
		return currentSave;
	}

	// Get if the game time is night (used in shader overrides)
	public bool GetNightState()
	{
		return saveData.night;
	}
	// Set if the game time is night (used in shader overrides)
	public void SetNightState(bool value)
	{
		saveData.night = value;
	}

	/// <summary>
	/// Absence already reads as locked, so setting an absent key to false adds nothing; AutoSave
	/// runs only when the stored value actually changes. Example: SetKeyState("x", true, true) on a
	/// new key adds and saves, a repeat call does nothing.
	/// </summary>
	public void SetKeyState(string id, bool state, bool save = false)
	{
		if (boolKeys.ContainsKey (id)) 
		{
			if (boolKeys [id] != state) 
			{
				boolKeys [id] = state;
				if (save) {
					AutoSave ();
				}
			}
		} 
		else if (state)
		{
			boolKeys.Add (id, state);
			if (save) {
				AutoSave ();
			}
		}
	}

	public bool IsKeyUnlocked(string id)
	{
		// A null or empty id counts as unlocked, so conditions with no key always pass.
		if (id == null || id == "") {
			return true;
		}
		// The result is discarded; the call only makes sure currentSave exists, while the check
		// reads this instance.
		GetSaveData ();
		return boolKeys.ContainsKey (id) && boolKeys [id];
	}

	/// <summary>
	/// A missing id starts at quantity; no lower bound is applied, so negative quantities can take
	/// a count below zero.
	/// </summary>
	public void AddToCountKey(string id, int quantity = 1)
	{
		if (countKeys.ContainsKey (id)) {
			countKeys [id] += quantity;
		} else {
			countKeys.Add (id, quantity);
		}
	}

	/// <summary>
	/// Overwrites rather than adds, creating the key if needed.
	/// </summary>
	public void SetCountKey(string id, int value = 1)
	{
		if (countKeys.ContainsKey (id)) {
			countKeys [id] = value;
		} else {
			countKeys.Add (id, value);
		}
	}
	public void IncreaseCountKey(string id, int value = 1)
	{
		if (countKeys.ContainsKey (id)) {
			countKeys [id] += value;
		} else {
			countKeys.Add (id, value);
		}
	}

	public int GetCountKey(string id)
	{
		// Unknown ids read as 0.
		GetSaveData ();
		if (countKeys.ContainsKey (id)) {
			return countKeys [id];
		}
		return 0;
	}
	
	// Set the respawn scene and door for re spawning the player later
	public void SetSpawnPoint(string scene, string id)
	{
		Debug.Log ("SetSpawnPoint: " + id);
		spawnScene = scene;
		spawnId = id;
	}

	/// <summary>
	/// Stays in effect until ClearTempSpawn, so GetSpawnScene and GetSpawnID return the temp pair
	/// meanwhile.
	/// </summary>
	public void SetTempSpawnPoint(string scene, string id)
	{
		Debug.Log ("SetTempSpawnPoint: " + id);
		spawnSceneT = scene;
		spawnIdT = id;
		tempSpawn = true;
	}

	public string GetSpawnScene()
	{
		if (!tempSpawn) {
			return spawnScene;
		}
		return spawnSceneT;
	}

	public string GetSpawnID()
	{
		if (!tempSpawn) {
			return spawnId;
		}
		return spawnIdT;
	}

	public void ClearTempSpawn()
	{
		tempSpawn = false;
	}

	// Load the level spawn from the stored ID
	public void LoadSpawnPoint()
	{
		Debug.Log ("Load spawn LevelSpawn.currentSpawnID: " + LevelSpawn.currentSpawnID);
		if (tempSpawn) {
			// With a temp spawn active, an empty temp id falls back to spawnId; if both are empty,
			// LevelSpawn.currentSpawnID keeps its old value. A null id is not "" and is copied.
			if (spawnIdT != "") {
				LevelSpawn.currentSpawnID = spawnIdT;
			} else if (spawnId != "") {
				LevelSpawn.currentSpawnID = spawnId;
			}

			Debug.Log ("Temp spawn LevelSpawn.currentSpawnID: " + LevelSpawn.currentSpawnID + " spawnIdT: " + spawnIdT);
		} else if (spawnId != "") {
			LevelSpawn.currentSpawnID = spawnId;
			Debug.Log ("Override spawn LevelSpawn.currentSpawnID: " + LevelSpawn.currentSpawnID + " with: " + spawnId);
		}
	}

	// Get the game runtime
	public float GetGameTime()
	{
		return saveData.gameTime;
	}

	public string GetGameTimeString()
	{
		// Hours come from TotalHours, so they don't wrap at 24: 3725 seconds gives "01:02:05" and
		// 90000 seconds gives "25:00:00".
		System.TimeSpan t = System.TimeSpan.FromSeconds( saveData.gameTime );     

		return string.Format("{0:D2}:{1:D2}:{2:D2}", 
		                     (int)t.TotalHours, 
		                     t.Minutes, 
		                     t.Seconds, 
		                     t.Milliseconds);
	}

	// Get current weapon id
	public string GetWeaponId()
	{
		return weaponId;
	}

	// Get current arrow type
	public string GetArrowId()
	{
		return arrowId;
	}


	public void Save()
	{
		// Each of the two writes builds its own snapshot via populateDataStructure, and binary
		// must go first because only SaveBinary creates the SAVEDATA directory that SaveJSON
		// writes into.
		SaveBinary ();		// Save in binary format for real game use
		SaveJSON ();		// Save in JSON format for version control and debugging
	}
		

	public void SaveBinary()
	{
		string fileLocation = Path.Combine(Application.persistentDataPath, "SAVEDATA/Save_" + saveId + ".sav");
		string dir = Path.Combine(Application.persistentDataPath, "SAVEDATA");
		// FileStream cannot create a file in a missing directory, so the folder is made before the
		// first save.
		if (!Directory.Exists (dir)) {
			Directory.CreateDirectory (dir);
		}
		float timer = Time.time;
		GameSaveData data = populateDataStructure ();

		bool saveSuccess = false;
		Debug.Log ("Save file: " + fileLocation);
		try {
			// FileMode.Create truncates an existing save, so a failed write can leave a partial
			// main file.
			using (FileStream stream = new FileStream(fileLocation, FileMode.Create))
			{
				new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, data);
				stream.Close();
			}
			saveSuccess = true;
		} catch (System.Exception e) {
			saveSuccess = false;
			Debug.LogError ("ERROR: exeption while saving: " + e.Message + " " + e.ToString ());
			try {
				writeErrorToDisk ("saving", e);
			} catch (System.Exception e2) {
				Debug.Log ("Couldnt write error to file: " + e2.ToString ());
			}

		}

		// Save backup in its own file
		if (saveSuccess) {
			try {
				using (FileStream stream = new FileStream( Path.Combine( Application.persistentDataPath, "SAVEDATA/Save_" + saveId + "_backup" + backupNumber + ".sav"), FileMode.Create))
				{
					new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, data);
					stream.Close();
				}
				backupNumber ++;
				if(backupNumber > maxBackupCount){
					backupNumber = 0;
				}
			} catch (System.Exception e22) {
				Debug.LogError ("ERROR: exeption while backing up save via copy: " + e22.Message + " " + e22.ToString ());
				try {
					writeErrorToDisk ("saving_backup", e22);
				} catch (System.Exception e3) {
					Debug.Log ("Couldnt write error to file during backup: " + e3.ToString ());
				}
			}
			// saveData becomes the written snapshot only on main-file success, even if the backup
			// failed.
			saveData = data;
		}

		// Time.time holds still within a frame, so this measures whole frames, usually 0 for a
		// synchronous save.
		timer = Time.time - timer;
		Debug.Log("Saved file, took: " + timer + " seconds - success: " + saveSuccess);
	}


	public void AutoSave()
	{
		Debug.Log("SAVING GAME... autosave on scene change");
		Save ();
	}

	public static void SaveGameState()
	{
		Debug.Log("SAVING GAME...");
		GetSaveData (). Save ();
	}

	/// <summary>
	/// Deletes only the main .sav; the JSON copy and backups stay. File.Delete does not throw when
	/// the file is absent.
	/// </summary>
	public void Erase()
	{
		string fileLocation = Path.Combine(Application.persistentDataPath, "SAVEDATA/Save_" + saveId +".sav");
		Debug.Log ("ERASE FILE: " + fileLocation);
		File.Delete(fileLocation);
	}

	public bool IsLoaded()
	{
		return didLoad;
	}

	/// <summary>
	/// Only the binary file is read; fileLocation here is just logged.
	/// </summary>
	public void Load(bool inGame = true)
	{
		string fileLocation = Path.Combine(Application.persistentDataPath, "SAVEDATA/Save_" + saveId +".sav");
		Debug.Log ("Load file: " + fileLocation);
		LoadBinary (inGame);
	}


	/// <summary>
	/// Relies on SaveBinary having created SAVEDATA, as Save does.
	/// </summary>
	public void SaveJSON()
	{
		string fileLocation = Path.Combine(Application.persistentDataPath, "SAVEDATA/Save_" + saveId + ".json");
		float timer = Time.time;
		bool saveSuccess = false;
		string json = JsonUtility.ToJson(populateDataStructure());
		try {
			File.WriteAllText(fileLocation, json);
			saveSuccess = true;
		} catch (System.Exception e) {
			saveSuccess = false;
			Debug.LogError ("ERROR: from saving JSON: " + e.Message + " " + e.ToString ());
		}
		timer = Time.time - timer;
		if (saveSuccess) {
			Debug.Log ("Saved file, took: " + timer + " seconds");
		} else {
			Debug.Log ("Save failed");
		}
	}

	public void LoadJSON(bool inGame = true)
	{
		string fileLocation = Path.Combine(Application.persistentDataPath, "SAVEDATA/Save_" + saveId + ".json");
		Debug.Log ("Load file: " + fileLocation);
		try {
			string json = File.ReadAllText (fileLocation); 
			saveData = JsonUtility.FromJson<GameSaveData> (json);
			didLoad = true;
			Debug.Log ("GAMESAVE: Found File JSON");

		} catch (System.Exception e) {
			Debug.LogError ("ERROR: exeption while loading JSON file: " + e.Message + " " + e.ToString ());
			didLoad = false;
		}
		// Runs even on failure, which clears all keys and resets the spawn scene to its default.
		absorbLoadedData (inGame);
		if(didLoad){
			saveData.Print ();
		}else {
			Debug.Log ("GAMESAVE: Failed Load");
		}
	}

	public void LoadXML(bool inGame = true)
	{
		// Reads from persistentDataPath itself, not the SAVEDATA folder the other formats use.
		string fileLocation = Path.Combine(Application.persistentDataPath, "Save_" + saveId + ".xml");
		Debug.Log ("Load file: " + fileLocation);
		XmlSerializer serializer = new XmlSerializer(typeof(GameSaveData));
		try {
			using (StreamReader reader = new StreamReader(fileLocation)) {
				Debug.Log ("GAMESAVE: Found File");
				XmlReaderSettings settings = new XmlReaderSettings ();
				// Ignoring DTDs and nulling the resolver keeps the reader from expanding or
				// fetching external entities.
				settings.DtdProcessing = DtdProcessing.Ignore;
				settings.XmlResolver = null;
				using (XmlReader xmlReader = XmlReader.Create (reader, settings)) {
					saveData = (GameSaveData)serializer.Deserialize (xmlReader);
				}
				didLoad = true;
			}
		} catch {
			didLoad = false;
		}
		absorbLoadedData (inGame);
		if(didLoad){
			saveData.Print ();
		}else {
			Debug.Log ("GAMESAVE: Failed Load");
		}


	}

	public bool LoadBinary(bool inGame = true)
	{
		string fileLocation = Path.Combine(Application.persistentDataPath, "SAVEDATA/Save_" + saveId + ".sav");
		Debug.Log ("Load file: " + fileLocation);
		GameSaveData data = null;
		if (File.Exists (fileLocation)) {
			try {
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter ();
				// Restricts deserialization to the types SaveDataBinder accepts.
				binaryFormatter.Binder = new SaveDataBinder ();
				using (FileStream stream = new FileStream (fileLocation, FileMode.Open)) {
					data = binaryFormatter.Deserialize (stream) as GameSaveData;
					stream.Close ();
				}
				didLoad = true;
				Debug.Log ("GAMESAVE: Found File Binary");

			} catch (System.Exception e) {
				Debug.LogError ("ERROR: exeption while loading file: " + e.Message + " " + e.ToString ());
				didLoad = false;
			}

			if (didLoad) {
				// On failure the previous saveData is kept, but absorbLoadedData still clears both
				// dictionaries.
				saveData = data;
			}
		} else {
			Debug.Log ("File not found: " + fileLocation);
			didLoad = false;
		}
		absorbLoadedData (inGame);
		if(didLoad){
			saveData.Print ();
		}else {
			Debug.Log ("GAMESAVE: Failed Load");
		}
		// Callers can test the result directly or later through IsLoaded.
		return didLoad;

	}
		

	private void writeErrorToDisk(string intro, System.Exception e)
	{
		// The file sits beside SAVEDATA and is overwritten on every error, so only the latest
		// failure is kept.
		using (TextWriter writer = new StreamWriter( Path.Combine( Application.persistentDataPath, "Save_Error.txt"))){
			writer.WriteLine (intro);
			if (e != null) {
				writer.WriteLine (e.Message);
				writer.WriteLine (e.ToString ());
			}
			writer.WriteLine(saveData.PrintLines());
			writer.WriteLine ("End of file");
		}
	}

	// Store data into save data structure
	private GameSaveData populateDataStructure()
	{
		GameSaveData data = new GameSaveData ();

		data.intKeys = new List<IntKey> ();
		foreach (KeyValuePair<string, int> entry in countKeys)
		{
			data.intKeys.Add (new IntKey (entry.Key, entry.Value));     
		}
		data.boolKeys = new List<string> ();
		foreach (KeyValuePair<string, bool> entry in boolKeys)
		{
			// False flags are dropped; on load every listed id comes back as true.
			if (entry.Value) {
				data.boolKeys.Add (entry.Key);     
			}
		}
		data.spawnScene = spawnScene;
		data.spawnDoor = spawnId;
		// Side effect: saving also resets the level's current spawn id to the stored door.
		LevelSpawn.currentSpawnID = spawnId;
		if (GameTimeTracker.instance) {
			data.gameTime = GameTimeTracker.instance.GetTime ();
		}

		// The stored ids are the fallback; an equipped right or left hand item overrides them when
		// PlayerEquipment exists.
		data.weapon = weaponId;
		data.arrows = arrowId;
		if (PlayerEquipment.instance)
		{
			InventoryItem weapon = PlayerEquipment.instance.GetRightHandWeapon ();
			if (weapon != null) {
				data.weapon = weapon.id;
			}
			InventoryItem arrows = PlayerEquipment.instance.GetLeftHandWeapon ();
			if (arrows != null) {
				data.arrows = arrows.id;
			}

		}
		// Night is taken from the live LightNight state, not from SetNightState.
		data.night = LightNight.nightTime;
		return data;
	}
	// Take save data structure data and hold into internal storage
	private void absorbLoadedData(bool inGame = true)
	{
		Debug.Log ("AbsorbLoadedData");
		// Clearing first means a failed load leaves empty dictionaries, not stale ones.
		countKeys.Clear ();
		boolKeys.Clear ();
		// Default scene used when the load failed or the saved scene is empty.
		spawnScene = "lvl_HallOfDoors";
		if (didLoad)
		{
			
			if (Inventory.instance) {
				Inventory.instance.LoadDefaultValues ();
			}
			PotKey.ResetAll ();
			if (GameTimeTracker.instance) {
				Debug.Log ("[" + this.saveId + "] Load GameTime: " + saveData.gameTime);
			}

			for (int i = 0; i < saveData.intKeys.Count; i++)
			{
				// A duplicate id in the file keeps its last value.
				if (countKeys.ContainsKey (saveData.intKeys [i].id)) {
					countKeys [saveData.intKeys [i].id] = saveData.intKeys [i].value;
				} else {
					countKeys.Add (saveData.intKeys [i].id, saveData.intKeys [i].value);
				}
				if (ItemDatabase.instance != null) {
					// Only ids the item database knows are pushed into the inventory; others stay
					// plain count keys.
					if (ItemDatabase.instance.GetItem(saveData.intKeys [i].id) != null) {
						Debug.Log ("Add item to inventory from load: " + saveData.intKeys [i].id + " [" + saveData.intKeys [i].value + "]");
						if (Inventory.instance) {
							Inventory.instance.SetItemCount (saveData.intKeys [i].id, saveData.intKeys [i].value);   
						}
					} else {
						Debug.Log ("Inventory loading int keys: " + saveData.intKeys [i].id + " is not a valid inventory item");   
					}

				} else {
					Debug.Log ("INVENTORY FAIL: ItemDatabase.instance " + ItemDatabase.instance);
				}

			}
			for (int i = 0; i < saveData.boolKeys.Count; i++)
			{
				// Add throws on a duplicate flag id in the file, which would stop the rest of the
				// absorb.
				boolKeys.Add (saveData.boolKeys [i], true);
			}

			spawnScene = saveData.spawnScene;
			// Only an empty string falls back; a null scene is kept as null.
			if (spawnScene == "") {
				spawnScene = "lvl_HallOfDoors";
			}
			spawnId = saveData.spawnDoor;

			weaponId = saveData.weapon;
			Debug.Log ("GSAVE["+saveId+"] - WeaponId: " +weaponId);
			// The weapon is re-equipped only when the database item exists and has a positive
			// stackCount.
			if (saveData.weapon != "" && ItemDatabase.instance != null) {
				Debug.Log ("GAMESAVE LOADWEAPON: Set Weapon from Load");
				InventoryItem item = ItemDatabase.instance.GetItem (saveData.weapon);
				if (item && item.stackCount > 0) {
					Debug.Log ("GAMESAVE LOADWEAPON: has weapon");

					if (PlayerEquipment.instance) {
						Debug.Log ("GAMESAVE LOADWEAPON: set via player");
						PlayerEquipment.instance.SetRightHandWeapon(saveData.weapon, true);
					}
				}
			}
			// Unlike weaponId, arrowId is only updated when the saved arrows id is non-empty and
			// the database exists.
			if (saveData.arrows != "" && ItemDatabase.instance != null) {
				arrowId = saveData.arrows;
				Debug.Log ("Set Arrows from Load");
				InventoryItem item = ItemDatabase.instance.GetItem (saveData.arrows);
				if (item && item.stackCount > 0) {

					if (PlayerEquipment.instance) {
						PlayerEquipment.instance.SetLeftHandWeapon(saveData.arrows, false, true);
					}
				}
			}
		} 
		// Applied even after a failed load, using whatever night value saveData already holds,
		// which is false for a fresh save.
		if (inGame) {
			Debug.Log ("GS Night (load): " + saveData.night);
			LightNight.SetNightState (saveData.night);
		}
	}


}
