// Melee attacks through WeaponControl, the sword prefab's _Weapon attacks and the animation events.
using UnityEngine;
using Xunit;

public class MeleeTests : GameTest {
	/// <summary>
	/// Every fact stands on a 100 by 100 box whose top face lies at y = 0 (center −0.5, height 1);
	/// the half second lets the player settle on it before the test begins.
	/// </summary>
	public MeleeTests() {
		BoxCollider floor = new GameObject("Floor").AddComponent<BoxCollider>();
		floor.size = new Vector3(100, 1, 100);
		floor.center = new Vector3(0, -0.5f, 0);
		EngineLoop.RunFor(0.5f);
	}

	// An enemy with health, standing at a distance in front of the player (whose root faces backwards).
	internal static DamageableCharacter Enemy(float distance, float health = 5f) {
		// The Enemy layer, and the collider raised half a unit onto the floor, put it where the
		// swing looks for targets; health defaults to 5.
		GameObject e = new GameObject("Enemy");
		e.layer = LayerMask.NameToLayer("Enemy");
		e.transform.position = Boot.player.transform.position + Boot.player.transform.forward * -distance;
		e.AddComponent<BoxCollider>().center = Vector3.up * 0.5f;
		DamageableCharacter d = e.AddComponent<DamageableCharacter>();
		d.maxHealth = health;
		return d;
	}

	// The swing's animation events, as the player's attack clip sends them.
	static void SwingClip() {
		// The three events are sent in the clip's order, start, visuals, damage; the 0.6 s that
		// follows lets the swing finish before the next input.
		PlayerAnimation anim = Boot.player.GetComponentInChildren<PlayerAnimation>();
		anim.Anim_StartedSlash();
		anim.Anim_SlashShowVisuals();
		anim.Anim_SlashDamage();
		EngineLoop.RunFor(0.6f);
	}

	// A light attack with the attack key, through its swing.
	internal static void Slash() {
		Tap(KeyCode.V);
		SwingClip();
	}

	/// <summary>
	/// The key is held for three frames and released for one, so the controls see exactly one
	/// press.
	/// </summary>
	static void Tap(KeyCode key) {
		Input.SetKey(key, true);
		EngineLoop.Step(3);
		Input.SetKey(key, false);
		EngineLoop.Step();
	}

	[Fact]
	public void ALightAttackTakesHealthInReachByTheWeaponsDamageScaledByUpgrades() {
		// At 1 unit the enemy takes the sword's 1 damage (5 to 4); at 4 units it is out of reach.
		// Two "stat_melee" upgrades raise the hit to 1.4, so 4 becomes 2.6, compared to three
		// decimals.
		DamageableCharacter enemy = Enemy(1f), far = Enemy(4f);
		Slash();
		Assert.Equal(4f, enemy.GetCurrentHealth());
		Assert.Equal(5f, far.GetCurrentHealth());
		Inventory.instance.AddItem("stat_melee", 2, true);
		Slash();
		Assert.Equal(4f - 1.4f, enemy.GetCurrentHealth(), 3);
		Assert.Equal(5f, far.GetCurrentHealth());
	}

	[Fact]
	public void AFullyChargedHeavyAttackHitsHalfAgainHarder() {
		// The tap-charged heavy hit takes 2 (10 to 8); held for 2.2 s, the fully charged hit takes
		// 3 (8 to 5), half again as much as 2.
		DamageableCharacter enemy = Enemy(1f, 10f);
		// A tap charges on up to the minimum charge, then swings.
		Tap(KeyCode.B);
		// Right after the tap the weapon still has to reach its minimum charge; 1.2 s later the
		// heavy attack is active.
		Assert.True(Boot.player.GetComponent<WeaponControl>().NeedToChargeHeavy());
		EngineLoop.RunFor(1.2f);
		Assert.True(Boot.player.GetComponent<WeaponControl>().IsHeavyAttackActive());
		SwingClip();
		Assert.Equal(8f, enemy.GetCurrentHealth());
		Input.SetKey(KeyCode.B, true);
		EngineLoop.RunFor(2.2f);
		Assert.True(Boot.player.GetComponent<WeaponControl>().IsChargingHeavy());
		Input.SetKey(KeyCode.B, false);
		EngineLoop.Step(3);
		SwingClip();
		Assert.Equal(5f, enemy.GetCurrentHealth());
	}

	[Fact]
	public void AWallOrAShieldInTheWayStopsTheSwing() {
		// The wall stands 0.9 units out, between the player and the enemy at 1.4. It blocks the
		// swing on the World layer, and again on Default with the Shield tag; once it is destroyed
		// the hit lands (5 to 4).
		DamageableCharacter enemy = Enemy(1.4f);
		GameObject wall = new GameObject("Wall");
		wall.layer = LayerMask.NameToLayer("World");
		wall.transform.position = Boot.player.transform.position - Boot.player.transform.forward * 0.9f;
		wall.AddComponent<BoxCollider>().size = new Vector3(3f, 4f, 0.2f);
		Slash();
		Assert.Equal(5f, enemy.GetCurrentHealth());
		wall.layer = LayerMask.NameToLayer("Default");
		wall.tag = "Shield";
		Slash();
		Assert.Equal(5f, enemy.GetCurrentHealth());
		UnityEngine.Object.Destroy(wall);
		Slash();
		Assert.Equal(4f, enemy.GetCurrentHealth());
	}

	[Fact]
	public void APlungeFromTheAirSlamsWhatStandsAroundTheLanding() {
		// The player is lifted 5 units, so the light-attack key starts a plunge that pauses input;
		// after 3 s they are back at y = 0 on the floor.
		DamageableCharacter enemy = Enemy(1.5f, 10f), far = Enemy(5f, 10f);
		Boot.player.transform.position += Vector3.up * 5f;
		EngineLoop.Step(2);
		Tap(KeyCode.V);
		Assert.True(Boot.player.GetComponent<PlungingAttack>().IsPlunging());
		Assert.True(PlayerGlobal.instance.InputPaused());
		EngineLoop.RunFor(3f);
		// Twice the light attack's damage.
		Assert.Equal(8f, enemy.GetCurrentHealth());
		// The enemy 5 units away stays outside the slam.
		Assert.Equal(10f, far.GetCurrentHealth());
		Assert.Equal(0f, Boot.player.transform.position.y, 2);
		Assert.False(Boot.player.GetComponent<PlungingAttack>().IsPlunging());
		Assert.False(PlayerGlobal.instance.InputPaused());

		// The slam leaves nothing in the way and is soon gone: a swing still reaches, and the player walks on over the spot.
		Assert.Null(GameObject.Find("PlungeImpact(Clone)"));
		// One more swing takes 1 (8 to 7); holding D for 2 s must carry the player more than 3
		// units from the landing.
		Slash();
		Assert.Equal(7f, enemy.GetCurrentHealth());
		Vector3 landing = Boot.player.transform.position;
		Input.SetKey(KeyCode.D, true);
		EngineLoop.RunFor(2f);
		Input.SetKey(KeyCode.D, false);
		Assert.True(Vector3.Distance(landing, Boot.player.transform.position) > 3f);
	}

	[Fact]
	public void AMouseClickSwingsTowardTheCursor() {
		// Both enemies are moved one unit to either side of the player, and the mouse is placed on
		// the right one's screen point, so the click swings right only.
		DamageableCharacter right = Enemy(0f), left = Enemy(0f);
		right.transform.position = Boot.player.transform.position + Vector3.right;
		left.transform.position = Boot.player.transform.position + Vector3.left;
		Input.SetMousePosition(Camera.main.WorldToScreenPoint(right.transform.position));
		Input.SetMouseButton(0, true);
		EngineLoop.Step(3);
		Input.SetMouseButton(0, false);
		EngineLoop.Step();
		SwingClip();
		Assert.Equal(4f, right.GetCurrentHealth());
		Assert.Equal(5f, left.GetCurrentHealth());
	}

	[Fact]
	public void TheWeaponsSwitch() {
		// The right hand takes another sword; its own damage hits.
		GameObject big = UnityEngine.Object.Instantiate(ItemDatabase.instance.GetItem("sword").prefab, Boot.prefabs.transform);
		// The copy lives under Boot.prefabs with a light-attack baseDamage of 3, so one slash
		// takes 5 to 2.
		big.GetComponent<WeaponAttackReferences>().lightAttack.baseDamage = 3f;
		InventoryItem bigSword = new GameObject("big_sword").AddComponent<InventoryItem>();
		bigSword.id = "big_sword";
		bigSword.itemType = InventoryItem.Type.EquipRightHand;
		bigSword.prefab = big;
		PlayerEquipment.instance.SetWeapon(PlayerEquipment.PlayerEquipSlot.RightHand, bigSword);
		Assert.Equal("big_sword", Boot.player.GetComponent<WeaponControl>().GetCurentWeaponId());
		DamageableCharacter enemy = Enemy(1f);
		Slash();
		Assert.Equal(2f, enemy.GetCurrentHealth());

		// The d-pad switches the offhand power; a locked slot stays out of reach.
		RangedTests.Equip<ArrowBomb, BombArrow>("bombs");
		// The switcher is built inactive so that its four icons, with ids "arrow" and "bombs" in
		// the first two, are set before it wakes.
		GameObject hud = new GameObject("WeaponSwitcher");
		hud.SetActive(false);
		WeaponSwitcher switcher = hud.AddComponent<WeaponSwitcher>();
		switcher.dpadIcons = new DpadSelectionIcon[4];
		string[] ids = { "arrow", "bombs", "", "" };
		for (int i = 0; i < 4; i++) {
			GameObject g = new GameObject("Icon" + i);
			g.transform.SetParent(hud.transform);
			g.AddComponent<RectTransform>();
			DpadSelectionIcon icon = g.AddComponent<DpadSelectionIcon>();
			icon.weaponId = ids[i];
			icon.icon = icon.dot = icon.border = g.AddComponent<UnityEngine.UI.Image>();
			icon.curve = AnimationCurve.Linear(0, 0, 1, 1);
			switcher.dpadIcons[i] = icon;
		}
		hud.SetActive(true);
		EngineLoop.Step(2);
		// The bomb slot stays out of reach until UnlockBombs; after it is unlocked, the choice is
		// equipped in the left hand and saved as arrowId.
		Tap(KeyCode.Alpha1);
		Assert.Equal("arrow", PlayerEquipment.instance.GetLeftHandWeapon().id);
		Tap(KeyCode.Alpha3);
		Assert.Equal("arrow", PlayerEquipment.instance.GetLeftHandWeapon().id);
		switcher.UnlockBombs();
		Tap(KeyCode.Alpha3);
		Assert.Equal("bombs", PlayerEquipment.instance.GetLeftHandWeapon().id);
		Assert.Equal("bombs", GameSave.GetSaveData().arrowId);
	}

	[Fact]
	public void AnEnemyWeaponHitboxHurtsOnlyThePlayerInItsRadius() {
		// The blade floats one unit above the player, with an enemy 0.5 away. CheckHitPlayer
		// reports one hit and takes 1 from the player only; three units to the side, and 2 s
		// later, it reports 0 and deals nothing.
		GameObject blade = new GameObject("KnightBlade");
		WeaponHitbox hitbox = blade.AddComponent<WeaponHitbox>();
		DamageableCharacter enemy = Enemy(0.5f);
		blade.transform.position = Boot.player.transform.position + Vector3.up;
		EngineLoop.Step(2);
		Damageable health = Boot.player.GetComponent<Damageable>();
		float hp = health.GetCurrentHealth();
		Assert.Equal(1, hitbox.CheckHitPlayer());
		Assert.Equal(hp - 1f, health.GetCurrentHealth());
		Assert.Equal(5f, enemy.GetCurrentHealth());
		blade.transform.position += Vector3.right * 3f;
		EngineLoop.RunFor(2f);
		Assert.Equal(0, hitbox.CheckHitPlayer(blade.transform.position));
		Assert.Equal(hp - 1f, health.GetCurrentHealth());
	}
}
