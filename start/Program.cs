// The program's start: does the engine's part. It builds the objects that the game's boot scene holds,
// with the game's own classes, steps the engine stand-in's loop, and enters each typed line into the
// game's console. End of input quits the application.
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;

public static class Program {
	public static void Main(string[] args) {
		Boot.Build();
		EngineLoop.Step(2);
		int shown = 0;
		string line;
		while (!EngineLoop.quitRequested && (line = Console.ReadLine()) != null) {
			if (line.Trim() == "") continue;
			GameConsole.EnterText(line);
			settle();
			for (; shown < GameConsoleLog.MaxInputLines(); shown++) {
				Console.WriteLine("> " + GameConsoleLog.GetInput(shown, false));
			}
		}
		settle();
		EngineLoop.Quit();
	}

	// Runs the loop until what a command started has finished: a second of game time, then any pending load or fade.
	static void settle() {
		EngineLoop.RunFor(1f);
		for (int i = 0; i < 600 && ((GameSceneManager.instance && GameSceneManager.instance.IsLoading()) || (ScreenFade.instance && ScreenFade.instance.IsFading())); i++) EngineLoop.Step();
	}
}

// The boot scene, as the engine would load it: the managers, the item database, the player and the console.
public static class Boot {
	// Every item id that the game's code names.
	public static readonly string[] itemIds = {
		"sword", "upgrade_sword", "upgrade_roll", "upgrade_arrow", "upgrade_bomb", "upgrade_fire", "upgrade_hook",
		"currency", "seed", "truth_keys", "heart_shard", "arrow_shard", "stat_melee", "stat_dexterity", "stat_haste",
		"stat_magic", "truthtablet_7", "arrow", "truth_sword"
	};

	public static GameObject player;
	// Holds the prefabs that the boot scene's fields point at; inactive, so only their copies run.
	public static GameObject prefabs;
	// The prefabs that every scene's player and HUD point at.
	static GameObject slamPrefab, block, node;

	public static void Build() {
		SceneManager.buildScenes.Clear();
		SceneManager.buildScenes.Add("_BOOT");
		prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		UnityEngine.Object.DontDestroyOnLoad(prefabs);
		CameraMovementControl camControl = cameraRig();

		// The dialogue table ships as a data file beside the program; fonts are one asset per language.
		GameObject dialogue = new GameObject("DialogueManager");
		dialogue.SetActive(false);
		DialogueManager dialogueManager = dialogue.AddComponent<DialogueManager>();
		dialogueManager.csvFile = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "dialogue.csv")));
		int languages = (int)DialogueManager.Language.NoOfLanguages;
		dialogueManager.fonts = new TMP_FontAsset[languages];
		dialogueManager.bossFonts = new TMP_FontAsset[languages];
		for (int i = 0; i < languages; i++) {
			dialogueManager.fonts[i] = ScriptableObject.CreateInstance<TMP_FontAsset>();
			dialogueManager.bossFonts[i] = ScriptableObject.CreateInstance<TMP_FontAsset>();
		}
		dialogue.SetActive(true);
		UnityEngine.Object.DontDestroyOnLoad(dialogue);

		GameObject managers = new GameObject("Managers");
		Globals globals = managers.AddComponent<Globals>();
		globals.solidLayers = LayerMask.GetMask("Default", "World");
		globals.solidLayersIncHookshot = LayerMask.GetMask("Default", "World", "Hookshot");
		globals.floorLayers = LayerMask.GetMask("Default", "World");
		globals.safeFloorLayers = LayerMask.GetMask("Default", "World");
		globals.waterLayers = LayerMask.GetMask("Water");
		globals.enemyLayers = LayerMask.GetMask("Enemy");
		globals.hittableLayers = LayerMask.GetMask("Default", "World", "Enemy");
		// What a stat level costs and gives.
		globals.upgradeCostPerLevel = new[] { 10, 25, 50, 100, 150 };
		globals.meleeDamagePerUpgrade = 0.2f;
		globals.meleeRangePerUpgrade = 0.1f;
		globals.rangedDamagePerUpgrade = 0.2f;
		globals.speedPerUpgrade = 0.1f;
		globals.rollSpeedPerUpgrade = 0.1f;
		globals.hastePerUpgrade = 0.05f;
		globals.whiteFlashMaterial = new Material((Shader)null) { name = "WhiteFlash" };
		managers.AddComponent<BootupMark>();
		managers.AddComponent<GameSceneManager>();
		managers.AddComponent<Buttons>();
		managers.AddComponent<Inventory>();
		managers.AddComponent<GameTools>();
		managers.AddComponent<GameTimeTracker>();
		managers.AddComponent<CombatControl>();
		// The screen fade keeps itself across loads, with the managers; the HUD is each scene's.
		GameObject fade = new GameObject("ScreenFade");
		fade.transform.SetParent(managers.transform);
		fade.AddComponent<UnityEngine.UI.Image>();
		GameObject underUI = new GameObject("FadeUnderUI");
		underUI.transform.SetParent(managers.transform);
		fade.AddComponent<ScreenFade>().underUI = underUI.AddComponent<UnityEngine.UI.Image>();
		// The health bar's blocks come from a prefab.
		block = new GameObject("EnergyBlock");
		block.transform.SetParent(prefabs.transform);
		block.AddComponent<RectTransform>();
		block.AddComponent<UnityEngine.UI.Image>();
		block.AddComponent<UIEnergyBlock>();
		// The arrow energy: one node per charge, built when the bow comes out.
		node = prefab("ArrowChargeNode");
		UIArrowChargeNode chargeNode = node.AddComponent<UIArrowChargeNode>();
		node.AddComponent<RectTransform>();
		chargeNode.icon = node.AddComponent<UnityEngine.UI.Image>();
		chargeNode.highlightedIcon = new GameObject("Highlight").AddComponent<UnityEngine.UI.Image>();
		chargeNode.highlightedIcon.transform.SetParent(node.transform);
		chargeNode.curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		GameObject database = new GameObject("ItemDatabase");
		foreach (string id in itemIds) {
			GameObject item = new GameObject(id);
			item.transform.SetParent(database.transform);
			item.AddComponent<InventoryItem>().id = id;
		}
		database.AddComponent<ItemDatabase>();
		InventoryItem sword = ItemDatabase.instance.GetItem("sword");
		sword.itemType = InventoryItem.Type.EquipRightHand;
		sword.prefab = swordPrefab();
		InventoryItem arrow = ItemDatabase.instance.GetItem("arrow");
		arrow.itemType = InventoryItem.Type.EquipLeftHand;
		arrow.prefab = arrowPrefab();
		// The plunge lands with a slam that hurts what stands around it, once: an effect that nothing bumps into, gone after its time.
		slamPrefab = prefab("PlungeImpact");
		SphereCollider slamSphere = slamPrefab.AddComponent<SphereCollider>();
		slamSphere.radius = 2f;
		slamSphere.isTrigger = true;
		slamPrefab.AddComponent<SlamImpact>().maxTime = 0f;
		slamPrefab.AddComponent<TimedDelete>().timer = 1f;

		GameObject console = new GameObject("GameConsole");
		GameObject log = new GameObject("Log");
		log.transform.SetParent(console.transform);
		new GameObject("Text").AddComponent<UnityEngine.UI.Text>().transform.SetParent(log.transform);
		log.AddComponent<GameConsoleLog>();
		GameConsole gameConsole = console.AddComponent<GameConsole>();
		gameConsole.messageReceiver = console;
		console.AddComponent<ConsoleCommands>();
		gameConsole.child = log;
		gameConsole.keyScreen = new GameObject("KeyScreen");
		gameConsole.keyScreen.transform.SetParent(console.transform);
		gameConsole.keyText = gameConsole.keyScreen.AddComponent<UnityEngine.UI.Text>();

		// The database and the console stay; the managers stay by GameSceneManager's own call.
		foreach (GameObject root in new[] { database, console }) UnityEngine.Object.DontDestroyOnLoad(root);
		SceneManager.buildSceneObjects = () => BuildScene(cameraRig());
		BuildScene(camControl);
	}

	// The camera rig that every scene holds; the boot scene's comes first, as the config's defaults read its post-processing.
	static CameraMovementControl cameraRig() {
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<PostProcessLayer>();
		cam.AddComponent<HBAO>();
		PostProcessProfile profile = ScriptableObject.CreateInstance<PostProcessProfile>();
		profile.AddSettings<DepthOfField>();
		profile.AddSettings<ChromaticAberration>();
		profile.AddSettings<Fog>();
		profile.AddSettings<Vignette>();
		profile.AddSettings<ColorGrading>();
		profile.AddSettings<Bloom>();
		profile.AddSettings<Grain>();
		cam.AddComponent<PostProcessVolume>().sharedProfile = profile;
		cam.AddComponent<PostprocessingControl>();
		cam.AddComponent<Cinemachine.CinemachineBrain>();
		GameObject rig = new GameObject("CameraRig");
		cam.transform.SetParent(rig.transform);
		// Behind and above the rig, looking down at what it tracks.
		cam.transform.localPosition = new Vector3(0f, 10f, -10f);
		cam.transform.localRotation = Quaternion.Euler(45f, 0f, 0f);
		CameraMovementControl camControl = rig.AddComponent<CameraMovementControl>();
		cam.AddComponent<VignetteControl>();
		cam.AddComponent<FovZoom>();
		cam.AddComponent<ScreenShake>();
		// Photo mode frees the rig from the camera control.
		rig.AddComponent<Screenshotter>().mainCam = rig.transform;
		camControl.trackLerpSpeed = 5f;
		new GameObject("CM vcam").AddComponent<Cinemachine.CinemachineVirtualCamera>().transform.SetParent(rig.transform);
		return camControl;
	}

	// The rest of what every scene holds, built in the boot scene and in each scene loaded after it: the ground,
	// the player with its camera focus, and the HUD. They go with their scene.
	static void BuildScene(CameraMovementControl camControl) {
		GameObject floor = new GameObject("Floor");
		floor.AddComponent<BoxCollider>();
		floor.transform.localScale = new Vector3(200f, 1f, 200f);
		floor.transform.position = new Vector3(0f, -0.5f, 0f);

		InventoryItem sword = ItemDatabase.instance.GetItem("sword");
		InventoryItem arrow = ItemDatabase.instance.GetItem("arrow");
		player = new GameObject("Player");
		player.tag = "Player";
		// The player's own bullets never touch it.
		player.layer = LayerMask.NameToLayer("Player");
		Physics.IgnoreLayerCollision(player.layer, LayerMask.NameToLayer("PlayerBullets"));
		player.AddComponent<Rigidbody>();
		player.AddComponent<CapsuleCollider>().center = Vector3.up;
		GameObject body = new GameObject("Body");
		body.transform.SetParent(player.transform);
		GameObject model = new GameObject("Model");
		model.transform.SetParent(body.transform);
		// The character's root faces away from where it walks (its rotation is offset by 180); the model turns it back.
		model.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		model.AddComponent<Animator>();
		PlayerAnimation anim = model.AddComponent<PlayerAnimation>();
		model.AddComponent<AILookAtIK>();
		player.AddComponent<GroundSensor>();
		player.AddComponent<PlayerInputControl>();
		player.AddComponent<PlayerMovementControl>();
		player.AddComponent<DamageablePlayer>();
		player.AddComponent<CharacterKnockBack>();
		player.AddComponent<InputLock>();
		player.AddComponent<LadderClimber>();
		player.AddComponent<MovingPlatformRider>();
		DashPower roll = player.AddComponent<DashPower>();
		roll.maxDashTime = 0.4f;
		roll.dashSpeed = 30f;
		roll.speedTween = AnimationCurve.EaseInOut(0f, 1f, 1f, 0.2f);
		roll.cooldownTime = 0.3f;
		GameObject trail = new GameObject("DashParticles");
		trail.transform.SetParent(player.transform);
		player.AddComponent<ChargeDashPower>().particles = trail.AddComponent<ParticleSystem>();
		player.AddComponent<PlungingAttack>().impactPrefab = slamPrefab;
		GameObject feathers = new GameObject("Feathers");
		feathers.transform.SetParent(player.transform);
		feathers.AddComponent<ParticleSystem>();
		feathers.AddComponent<FeatherParticleController>();
		// The bow is spawned in the offhand's Start; the equipment then equips the saved choices, which
		// the weapon control needs before its own Start.
		WeaponOffhandControl offhand = player.AddComponent<WeaponOffhandControl>();
		offhand.animationControl = anim;
		// The left hand, at hand height: where arrows are drawn and fired from.
		offhand.weaponBoneOffhand = new GameObject("HandL").transform;
		offhand.weaponBoneOffhand.SetParent(model.transform);
		offhand.weaponBoneOffhand.localPosition = Vector3.up;
		offhand.weaponPrefab = arrow.prefab;
		offhand.crosshair = new GameObject("Crosshair");
		offhand.crosshair.transform.SetParent(player.transform);
		player.AddComponent<PlayerEquipment>();
		player.AddComponent<EnchantController>();
		WeaponControl weapons = player.AddComponent<WeaponControl>();
		weapons.animationControl = anim;
		weapons.weaponBone = weapons.weaponBoneOffhand = model.transform;
		weapons.weaponPrefab = sword.prefab;
		player.AddComponent<PlayerGlobal>();
		anim.movement = player.GetComponent<CharacterMovementControl>();
		PlayerCameraFocus focus = new GameObject("PlayerCameraFocus").AddComponent<PlayerCameraFocus>();
		focus.realFocus = player.transform;
		offhand.focus = focus;
		camControl.trackTransform = focus.transform;

		// The HUD: the health bar gives the scene's player its maximum health.
		GameObject hud = new GameObject("HUD");
		GameObject topLeft = new GameObject("TopLeftUI");
		topLeft.transform.SetParent(hud.transform);
		hud.AddComponent<UI_Control>().topLeftUI = topLeft.AddComponent<RectTransform>();
		GameObject healthBar = new GameObject("HealthBar");
		healthBar.transform.SetParent(topLeft.transform);
		healthBar.AddComponent<UIHealthEnergyBar>().energyBlockPrefab = block;
		GameObject chargeBar = new GameObject("ArrowChargeBar");
		chargeBar.transform.SetParent(topLeft.transform);
		chargeBar.AddComponent<UIArrowChargeBar>().arrowChargeNodePrefab = node;
	}

	// A prefab: built under the inactive holder, so it wakes only when instantiated.
	static GameObject prefab(string name) {
		GameObject g = new GameObject(name);
		g.transform.SetParent(prefabs.transform);
		return g;
	}

	// The sword: its model and its four attacks (light, charged heavy, roll, hookshot slash).
	static GameObject swordPrefab() {
		GameObject g = prefab("Sword");
		WeaponAttackReferences refs = g.AddComponent<WeaponAttackReferences>();
		refs.mainWeaponModel = new GameObject("Model");
		refs.mainWeaponModel.transform.SetParent(g.transform);
		refs.mainWeaponModel.AddComponent<MeshRenderer>();
		refs.lightAttack = attack<Weapon_Sword>(g, "light attack", 1f, 0.35f);
		refs.heavyAttack = attack<_ChargeWeapon>(g, "heavy attack", 2f, 0.5f);
		refs.rollAttack = attack<Weapon_Sword>(g, "roll attack", 1f, 0.35f);
		refs.rollAttack.rollSlash = true;
		refs.hookshotAttack = attack<_ChargeWeapon>(g, "hookshot", 1f, 0.35f);
		return g;
	}

	// One of a weapon's attacks: its damage, swing time and the lunge that eases out over the swing.
	static T attack<T>(GameObject g, string id, float damage, float time) where T : _Weapon {
		T a = g.AddComponent<T>();
		a.debugId = id;
		a.type = _Weapon.WeaponType.Sword;
		a.baseDamage = damage;
		a.poiseDamage = damage;
		a.slashTime = time;
		a.slashPower = 1f;
		a.slashSpeedTween = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
		return a;
	}

	// The bow: a mesh that shows while aiming and the arrow it shoots.
	static GameObject arrowPrefab() {
		GameObject bullet = prefab("Arrow");
		bullet.layer = LayerMask.NameToLayer("PlayerBullets");
		bullet.AddComponent<SphereCollider>().radius = 0.2f;
		// Arrows fly straight.
		bullet.AddComponent<Rigidbody>().useGravity = false;
		ArrowBullet shot = bullet.AddComponent<ArrowBullet>();
		shot.arrowRenderer = bullet.AddComponent<MeshRenderer>();
		shot.shootSpeed = 40f;
		shot.damage = 1f;
		shot.isFromPlayer = true;
		shot.homingLayers = LayerMask.GetMask("Enemy");
		GameObject g = prefab("Bow");
		new GameObject("Mesh").AddComponent<MeshRenderer>().transform.SetParent(g.transform);
		_ArrowPower bow = g.AddComponent<_ArrowPower>();
		bow.arrowPrefab = bullet;
		bow.timeForFullCharge = 0.5f;
		bow.timeForSecondaryCharge = 0.5f;
		return g;
	}
}
