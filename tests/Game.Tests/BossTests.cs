// Boss fights.
using UnityEngine;
using Xunit;

public class BossTests : GameTest {
	static Transform child(GameObject parent, string name, Vector3 local = default) {
		GameObject g = new GameObject(name);
		g.transform.SetParent(parent.transform, false);
		g.transform.localPosition = local;
		return g.transform;
	}

	// The boss bar as the HUD holds it.
	static UIBossHealthBar bossBar() {
		GameObject g = new GameObject("BossHealthBar");
		g.transform.localPosition = new Vector3(0, 0, 10);
		UIBossHealthBar bar = g.AddComponent<UIBossHealthBar>();
		bar.bar = child(g, "Bar");
		bar.changeBar = child(g, "ChangeBar");
		bar.reductionSpeed = 1;
		return bar;
	}

	// The Lord of Walls as its arena holds it: health, the arrows it shoots, its weapon bar, the portal and its minion spawner.
	internal static LordOfWalls lordOfWalls(Vector3 pos) {
		GameObject g = new GameObject("LordOfWalls");
		g.SetActive(false);
		g.transform.position = pos;
		Rigidbody body = g.AddComponent<Rigidbody>();
		body.isKinematic = true;
		g.AddComponent<CapsuleCollider>().center = Vector3.up;
		g.AddComponent<DamageableBoss>().maxHealth = 20;
		g.AddComponent<Spawner>().prefabList = new[] { EnemyTests.Grunt(Vector3.zero, Boot.prefabs.transform).gameObject };
		g.AddComponent<Wall4HpGrabber>().bone = child(g, "GrabBone");
		GameObject arrows = child(g, "Arrows", Vector3.up).gameObject;
		child(arrows, "Mesh").gameObject.AddComponent<MeshRenderer>();
		arrows.AddComponent<ArrowReturnPower>();
		LordOfWalls boss = g.AddComponent<LordOfWalls>();
		boss.visionDistance = 30;
		boss.arrowHandBone = child(g, "Hand", Vector3.up);
		boss.uiGrabHand = child(g, "UIGrabHand");
		boss.grip = child(g, "Grip");
		GameObject weaponBar = child(g, "WeaponBar").gameObject;
		boss.hpBarWeapon = weaponBar.AddComponent<BossWeaponHPBar>();
		boss.hpBarWeapon.bar = child(weaponBar, "Bar");
		boss.hpBarWeapon.changeBar = child(weaponBar, "ChangeBar");
		boss.portal = new GameObject("Portal").AddComponent<PortalMover>();
		boss.teleportPoints = new[] { new GameObject("PointA").transform, new GameObject("PointB").transform };
		boss.teleportPoints[0].position = pos + new Vector3(10, 0, 0);
		boss.teleportPoints[1].position = pos + new Vector3(-10, 0, 0);
		boss.dashCurve = AnimationCurve.Linear(0, 0, 1, 1);
		g.SetActive(true);
		return boss;
	}

	static void hit(_BOSS boss, float dmg) {
		boss.GetHealth().ReceiveDamage(dmg, 0, PlayerGlobal.instance.transform.position, boss.transform.position);
		EngineLoop.RunFor(0.2f);
	}

	[Fact]
	public void LordOfWallsShowsItsBarChangesPhaseAndUnlocksItsKey() {
		// The reward as the item database holds it: a right-hand weapon.
		InventoryItem truthSword = ItemDatabase.instance.GetItem("truth_sword");
		truthSword.itemType = InventoryItem.Type.EquipRightHand;
		truthSword.prefab = ItemDatabase.instance.GetItem("sword").prefab;
		UIBossHealthBar bar = bossBar();
		Assert.False(bar.gameObject.activeSelf);
		LordOfWalls boss = lordOfWalls(new Vector3(0, 0, -10));
		KillKey key = new GameObject("BossKey").AddComponent<KillKey>();
		key.uniqueId = "lord_of_walls_dead";
		key.enemies = new AI_Brain[] { boss };
		EngineLoop.Step(2);
		Assert.True(bar.gameObject.activeSelf);

		hit(boss, 5);
		Assert.Equal(0.75f, bar.bar.localScale.x, 3);
		// Below 80% health the second phase starts by tearing the bar off.
		bool tore = false;
		for (int i = 0; i < 100 && !tore; i++) {
			EngineLoop.RunFor(0.1f);
			tore = boss.GetState() == AI_Brain.AIState.GrabSword;
		}
		Assert.True(tore);
		// Below 60% the player is handed the truth sword.
		Assert.NotEqual("truth_sword", GameSave.GetSaveData().weaponId);
		hit(boss, 4);
		Assert.Equal("truth_sword", GameSave.GetSaveData().weaponId);
		Assert.Equal("truth_sword", PlayerEquipment.instance.GetRightHandWeapon().id);

		hit(boss, 20);
		Assert.False(boss.IsAlive());
		Assert.True(key.IsUnlocked());
		Assert.True(GameSave.GetSaveData().IsKeyUnlocked("lord_of_walls_dead"));
	}

	[Fact]
	public void BossHealthIgnoresHitsWhileDisabledAndAfterDeath() {
		GameObject g = new GameObject("Boss");
		g.SetActive(false);
		g.AddComponent<Rigidbody>();
		DamageableBoss d = g.AddComponent<DamageableBoss>();
		d.maxHealth = 10;
		d.maxInvulTime = 0;
		g.SetActive(true);
		EngineLoop.Step(2);
		d.enabled = false;
		Assert.False(d.ReceiveDamage(3, 0, Vector3.zero, Vector3.forward));
		Assert.Equal(10, d.GetCurrentHealth());
		d.enabled = true;
		Assert.True(d.ReceiveDamage(3, 0, Vector3.zero, Vector3.forward));
		d.ReceiveDamage(8, 0, Vector3.zero, Vector3.forward);
		Assert.False(d.IsAlive());
		d.ReceiveDamage(8, 0, Vector3.zero, Vector3.forward);
		Assert.Equal(0, d.GetCurrentHealth());
		// A boss body stays in the arena.
		EngineLoop.RunFor(1);
		Assert.True(g != null);
	}

	[Fact]
	public void BossBarTrailHoldsThenDrainsToTheHealth() {
		UIBossHealthBar bar = bossBar();
		bar.gameObject.SetActive(true);
		EngineLoop.Step();
		bar.SetPercent(0.5f);
		EngineLoop.RunFor(0.3f);
		Assert.Equal(0.5f, bar.bar.localScale.x, 3);
		Assert.Equal(1f, bar.changeBar.localScale.x, 3);
		EngineLoop.RunFor(0.5f);
		Assert.True(bar.changeBar.localScale.x < 0.9f);
		EngineLoop.RunFor(1);
		Assert.Equal(0.5f, bar.changeBar.localScale.x, 3);
		bar.SetPercent(0.8f);
		EngineLoop.Step();
		Assert.Equal(0.8f, bar.changeBar.localScale.x, 3);
	}

	// A pot that the witch throws, as its prefab holds it.
	static GameObject hurlPot(string name) {
		GameObject g = new GameObject(name);
		g.transform.SetParent(Boot.prefabs.transform);
		HurlPot pot = g.AddComponent<HurlPot>();
		pot.elevationCurve = AnimationCurve.Linear(0, 0, 1, 0);
		pot.timeInAir = 1;
		return g;
	}

	// The witch as her arena holds her, not yet active: her own damage relay, the pot party around the room's centre, her pots, her two forms and the puff between them.
	static WitchBoss witchInArena(float maxHealth) {
		Transform center = new GameObject("RoomCenter").transform;
		center.position = new Vector3(0, 0, -20);
		GameObject g = new GameObject("Witch");
		g.SetActive(false);
		g.transform.position = new Vector3(0, 0, -20);
		g.AddComponent<Rigidbody>().useGravity = false;
		g.AddComponent<CapsuleCollider>().center = Vector3.up;
		DamageableWitch health = g.AddComponent<DamageableWitch>();
		health.maxHealth = maxHealth;
		health.maxInvulTime = 0;
		g.AddComponent<WitchPotParty>().roomCenter = center;
		WitchBoss witch = g.AddComponent<WitchBoss>();
		witch.roomCenter = center;
		witch.roomWidth = 30;
		witch.roomDepth = 40;
		witch.hurlPotPrefab = hurlPot("HurlPot");
		witch.hurlPotPrefabAlt = hurlPot("HurlPotAlt");
		witch.transformExplosionPrefab = child(Boot.prefabs, "TransformPuff").gameObject;
		witch.normalModel = child(g, "WitchModel").gameObject;
		witch.potFormModel = child(g, "PotModel").gameObject;
		return witch;
	}

	[Fact]
	public void WitchSpeedsUpHerOrbitAtEachHealthPhaseAndUnlocksHerKeyAtDeath() {
		WitchBoss witch = witchInArena(20);
		GameObject g = witch.gameObject;
		KillKey key = new GameObject("WitchKey").AddComponent<KillKey>();
		key.uniqueId = "c_witchdead";
		key.enemies = new AI_Brain[] { witch };
		g.SetActive(true);
		// Her first second holds every phase check back.
		EngineLoop.RunFor(1.1f);
		Assert.Equal(15f, witch.orbitSpeed);

		hit(witch, 9);
		Assert.Equal(22.5f, witch.orbitSpeed, 3);
		hit(witch, 1);
		Assert.Equal(22.5f, witch.orbitSpeed, 3);
		hit(witch, 7);
		Assert.Equal(33.75f, witch.orbitSpeed, 3);

		hit(witch, 5);
		Assert.False(witch.IsAlive());
		Assert.True(key.IsUnlocked());
		Assert.True(GameSave.GetSaveData().IsKeyUnlocked("c_witchdead"));
	}

	// Out of her cannon form the witch dives into a pot of her party, raised above the floor; pots broken before she picks one are passed over.
	[Fact]
	public void WitchDivesIntoAnUnbrokenPotOfHerParty() {
		WitchBoss witch = witchInArena(40);
		WitchPotParty party = witch.GetComponent<WitchPotParty>();
		party.maxPots = 8;
		party.radius = 10;
		party.height = 3;
		party.potPrefab = new GameObject("PartyPot");
		party.potPrefab.transform.SetParent(Boot.prefabs.transform);
		party.potPrefab.AddComponent<Pot>();
		witch.gameObject.SetActive(true);
		EngineLoop.RunFor(1.1f);

		// Hurt in her cannon form, she changes back and rises above the arena while the party spawns its ring.
		witch.SetState(AI_Brain.AIState.Transform);
		EngineLoop.RunFor(1.1f);
		Assert.Equal(AI_Brain.AIState.Attack, witch.GetState());
		witch.TakeDmg(6);
		EngineLoop.RunFor(1.2f);
		Assert.Equal(AI_Brain.AIState.DecideAttack, witch.GetState());
		EngineLoop.RunFor(1.5f);
		Pot[] pots = Object.FindObjectsOfType<Pot>();
		Assert.Equal(7, pots.Length);
		Assert.Equal(3f, pots[0].transform.position.y, 3);
		for (int i = 1; i < pots.Length; i++) {
			Object.Destroy(pots[i].gameObject);
		}
		EngineLoop.RunFor(0.5f);
		Assert.Equal(AI_Brain.AIState.TeleportIn, witch.GetState());
		EngineLoop.RunFor(1.1f);
		Assert.Equal(AI_Brain.AIState.Teleport, witch.GetState());
		Assert.True(Vector3.Distance(pots[0].transform.position, witch.transform.position) < 1f);
		// With her inside, the ring spins up and then sinks to the floor.
		EngineLoop.RunFor(3.5f);
		Assert.Equal(0f, pots[0].transform.position.y, 3);
	}

	// The cube as its arena holds it: a falling body on the floor, its turning mesh a child.
	// The cube boss as its arena holds it, hopping at the player.
	internal static CubeBoss cubeBoss(Vector3 pos) {
		GameObject g = new GameObject("CubeBoss");
		g.SetActive(false);
		g.transform.position = pos;
		g.AddComponent<Rigidbody>();
		g.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
		child(g, "Cube");
		CubeBoss boss = g.AddComponent<CubeBoss>();
		boss.target = Boot.player.transform;
		boss.jumpPower = 6;
		boss.rotateSpeed = 2;
		g.SetActive(true);
		return boss;
	}

	[Fact]
	public void CubeBossHopsAtThePlayerAndLands() {
		GameObject g = cubeBoss(new Vector3(0, 0, -10)).gameObject;
		EngineLoop.RunFor(0.5f);
		Assert.True(g.transform.position.y > 1);
		EngineLoop.RunFor(1);
		Assert.Equal(0, g.transform.position.y, 2);
		Assert.True(g.transform.position.z > -5);
		// Landed, it hops again soon after.
		EngineLoop.RunFor(0.5f);
		Assert.True(g.transform.position.y > 0.5f);
	}

	// The Lord of Doors in a later phase, wounded below half, with its tracking camera, look IK, laser point and clap sphere.
	[Fact]
	public void LordOfDoorsBelowHalfHealthClapsAndItsSphereHurtsThePlayer() {
		EngineLoop.Step(5);
		DamageablePlayer hp = player.GetComponent<DamageablePlayer>();
		float before = hp.GetCurrentHealth();
		GameObject sphere = new GameObject("ClapSphere");
		sphere.transform.position = new Vector3(0, 1, -5);
		sphere.AddComponent<SphereCollider>().isTrigger = true;
		sphere.AddComponent<MeshRenderer>();
		sphere.AddComponent<Light>();
		MegaSphere clap = sphere.AddComponent<MegaSphere>();
		clap.maxRadius = 20;
		clap.dissapationCurve = AnimationCurve.Linear(0, 1, 1, 1);
		GameObject cam = new GameObject("LodCamera");
		cam.AddComponent<CameraFocusObjectLimited>().maxRange = 100;
		GameObject g = new GameObject("LordOfDoors");
		g.SetActive(false);
		g.transform.position = new Vector3(0, 0, -5);
		g.AddComponent<Rigidbody>();
		g.AddComponent<CapsuleCollider>().center = Vector3.up;
		g.AddComponent<GroundSensor>();
		g.AddComponent<Animator>();
		g.AddComponent<CharacterMovementControl>();
		g.AddComponent<AILookAtIK>();
		DamageableLordOfDoors health = g.AddComponent<DamageableLordOfDoors>();
		health.maxHealth = 40;
		health.startHp = 15;
		health.glowCurve = AnimationCurve.Linear(0, 0, 1, 1);
		LodBoss2 boss = g.AddComponent<LodBoss2>();
		boss.trackingCam = cam.AddComponent<LodCamera>();
		boss.laserTransform = child(g, "Laser");
		boss.bullKnockerSpawns = new Transform[0];
		boss.aoeClapSphere = clap;
		g.SetActive(true);

		// A second in, it decides; below half health the clap is one draw in two, seeded here to come up.
		while (boss.GetState() != AI_Brain.AIState.DecideAttack) EngineLoop.Step();
		Random.InitState(4);
		EngineLoop.Step(2);
		Assert.Equal(AI_Brain.AIState.Scream, boss.GetState());
		// Its animation charges the sphere, then claps.
		boss.Anim_StartAoECharge();
		EngineLoop.RunFor(0.5f);
		Assert.Equal(before, hp.GetCurrentHealth());
		boss.Anim_AoEClap();
		EngineLoop.RunFor(0.5f);
		Assert.Equal(before - 1, hp.GetCurrentHealth());
	}

	// The knight's health with no dripper assigned, as KnightBoss uses it: a hit lands and is reported.
	[Fact]
	public void KnightTakesHitsWithoutADripper() {
		GameObject g = new GameObject("Knight");
		g.AddComponent<Animator>();
		KnightDamageable health = g.AddComponent<KnightDamageable>();
		health.maxHealth = 10;
		health.curve = health.pulseCurve = AnimationCurve.Linear(0, 0, 1, 1);
		EngineLoop.Step(5);
		Assert.True(health.ReceiveDamage(2, 0, PlayerGlobal.instance.transform.position, g.transform.position));
		EngineLoop.RunFor(0.2f);
		Assert.Equal(8, health.GetCurrentHealth());
	}

	// The clap sphere with its mesh and light on a child, as a prefab holds them: it hides at Start and shows on Begin.
	[Fact]
	public void ClapSphereWithItsMeshOnAChildBeginsAndGrows() {
		GameObject sphere = new GameObject("ClapSphere");
		GameObject mesh = new GameObject("Mesh");
		mesh.transform.SetParent(sphere.transform);
		mesh.AddComponent<MeshRenderer>();
		mesh.AddComponent<Light>();
		MegaSphere clap = sphere.AddComponent<MegaSphere>();
		clap.maxRadius = 20;
		clap.dissapationCurve = AnimationCurve.Linear(0, 1, 1, 1);
		EngineLoop.Step(2);
		Assert.False(sphere.activeSelf);
		clap.Begin();
		EngineLoop.RunFor(0.5f);
		Assert.True(sphere.activeSelf);
		Assert.True(mesh.GetComponent<Light>().range > 0);
		Assert.True(sphere.transform.localScale.x > 0);
	}
}
