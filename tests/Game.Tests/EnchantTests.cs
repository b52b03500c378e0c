// Enchants through EnchantController, _Enchant and its subclasses, equipped as the equipment menu does.
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts from the shared boot scene. It equips enchants through the same call the
/// equipment menu makes, then reads their effect from damage, health or the controller's modifier
/// methods.
/// </summary>
public class EnchantTests : GameTest {
	public EnchantTests() {
		// A 100 by 1 by 100 box centred half a unit down puts its top face at y = 0, so characters
		// stand on it. The half second lets them settle before a test acts.
		BoxCollider floor = new GameObject("Floor").AddComponent<BoxCollider>();
		floor.size = new Vector3(100, 1, 100);
		floor.center = new Vector3(0, -0.5f, 0);
		EngineLoop.RunFor(0.5f);
	}

	// An enchant item with its prefab, put in a slot through PlayerEquipment.
	static T Equip<T>(int slot, System.Action<T> setUp = null) where T : _Enchant {
		// The prefab hangs under Boot.prefabs like the other prefabs the tests build. setUp runs
		// on it before the item exists, so fields such as immuneTo or hpModifier are already set
		// when PlayerEquipment takes the item.
		GameObject prefab = new GameObject(typeof(T).Name);
		prefab.transform.SetParent(Boot.prefabs.transform);
		T enchant = prefab.AddComponent<T>();
		setUp?.Invoke(enchant);
		InventoryItem item = new GameObject(typeof(T).Name).AddComponent<InventoryItem>();
		item.id = typeof(T).Name;
		item.prefab = prefab;
		PlayerEquipment.instance.SetEnchant(slot, item);
		EngineLoop.Step(2);
		// The result comes from EnchantController after two frames, not from the prefab component,
		// so the caller holds whatever the controller has in that slot. The Beast test needs that
		// object to query the enchant's own modifier.
		return (T)EnchantController.instance.GetEnchant(slot);
	}

	// A tapped heavy attack: it charges to its minimum, then swings.
	static void Heavy() {
		Input.SetKey(KeyCode.B, true);
		// Three frames of B make a tap, and the 1.2 s afterwards covers the charge up to its
		// minimum.
		EngineLoop.Step(3);
		Input.SetKey(KeyCode.B, false);
		EngineLoop.RunFor(1.2f);
		PlayerAnimation anim = Boot.player.GetComponentInChildren<PlayerAnimation>();
		// No clip plays here, so the two slash animation events are called by hand: visuals first,
		// then damage.
		anim.Anim_SlashShowVisuals();
		anim.Anim_SlashDamage();
		EngineLoop.RunFor(0.6f);
	}

	[Fact]
	public void FuryMakesHeavyAndArrowHitsHarderUntilTakenOff() {
		Equip<Enchant_Fury>(0);
		DamageableCharacter enemy = MeleeTests.Enemy(1f, 10f);
		Heavy();
		Assert.Equal(10f - 2.5f, enemy.GetCurrentHealth(), 3);
		// The enemy goes 6 units along the player's back direction, where RangedTests.Shoot's
		// arrow hits it. The arrow takes 1.25 with Fury and 1 without it below, which gives Fury's
		// arrow factor of 1.25.
		enemy.transform.position = Boot.player.transform.position - Boot.player.transform.forward * 6f;
		RangedTests.Shoot(0.8f);
		EngineLoop.RunFor(0.5f);
		Assert.Equal(10f - 2.5f - 1.25f, enemy.GetCurrentHealth(), 3);

		// Passing null empties the slot. Both the controller lookup and the by-name check forget
		// the enchant at once, with no frame step.
		PlayerEquipment.instance.SetEnchant(0, null);
		Assert.Null(EnchantController.instance.GetEnchant(0));
		Assert.False(EnchantController.HasEnchantEquipped("Enchant_Fury"));
		RangedTests.Shoot(0.8f);
		EngineLoop.RunFor(0.5f);
		Assert.Equal(10f - 2.5f - 1.25f - 1f, enemy.GetCurrentHealth(), 3);
	}

	[Fact]
	public void BeastStacksOnEveryHitAndForgetsThemAfterAQuietSpell() {
		Enchant_Beast beast = Equip<Enchant_Beast>(1);
		DamageableCharacter enemy = MeleeTests.Enemy(1f, 20f);
		MeleeTests.Slash();
		MeleeTests.Slash();
		// Each plain slash takes 1 here, so two of them leave 18 of 20.
		Assert.Equal(18f, enemy.GetCurrentHealth());
		// Two stacks: 1.2 times, then the heavy hit itself adds a third.
		Heavy();
		// A heavy worth 2 at that factor takes 2.4, leaving 15.6.
		Assert.Equal(18f - 2.4f, enemy.GetCurrentHealth(), 3);
		// Each stack adds 0.1 to the factor, so with three stacks 1 becomes 1.3.
		Assert.Equal(1.3f, beast.DamageModifier(1f), 3);
		// After 5.5 s with no hit the stacks are gone, and the next heavy deals its plain 2.
		EngineLoop.RunFor(5.5f);
		Heavy();
		Assert.Equal(18f - 2.4f - 2f, enemy.GetCurrentHealth(), 3);
	}

	[Fact]
	public void ImmunityKeepsOutItsDamageTypeOnly() {
		// The set-up callback sets immuneTo on the prefab before equipping. A Fire hit of 1 then
		// leaves health unchanged, while a Standard hit of 1 still lands.
		Equip<Enchant_Immunity>(2, e => e.immuneTo = Damageable.DamageType.Fire);
		DamageablePlayer health = Boot.player.GetComponent<DamageablePlayer>();
		float hp = health.GetCurrentHealth();
		Vector3 p = Boot.player.transform.position;
		health.ReceiveDamage(1, 0, p + Vector3.right, p, Damageable.DamageType.Fire);
		Assert.Equal(hp, health.GetCurrentHealth());
		EngineLoop.RunFor(2f);
		health.ReceiveDamage(1, 0, p + Vector3.right, p, Damageable.DamageType.Standard);
		Assert.Equal(hp - 1f, health.GetCurrentHealth());
	}

	[Fact]
	public void SlotsChainTheirModifiersAndRaiseHealthTogether() {
		Equip<Enchant_Fury>(0, e => e.hpModifier = 1);
		Equip<Enchant_Demolition>(1, e => e.hpModifier = 2);
		Equip<Enchant_Swiftness>(3);
		EnchantController c = EnchantController.instance;
		// Fury's 1.25 is applied in the damage chain, so 10 becomes 12.5. The bomb factor 1.5 and
		// the speed factor 1.1 come from the other two slots.
		Assert.Equal(12.5f, c.DamageModifier(10f), 3);
		Assert.Equal(1.5f, c.BombDamageModifier(1f), 3);
		Assert.Equal(11f, c.MovementSpeedModifier(10f), 3);
		DamageablePlayer health = Boot.player.GetComponent<DamageablePlayer>();
		// Raising max health through hpModifier also fills current health up to the new maximum.
		Assert.Equal(health.maxHealth, health.GetCurrentHealth());
		float withBonus = health.maxHealth;
		PlayerEquipment.instance.SetEnchant(1, null);
		// Emptying slot 1 takes its 2 back off max health. Fury in slot 0 still multiplies by
		// 1.25, so 8 becomes 10.
		Assert.Equal(withBonus - 2f, health.maxHealth);
		Assert.Equal(10f, c.DamageModifier(8f), 3);
	}

	[Fact]
	public void BounceSendsEachNewArrowOffAWallWhileAnEarlierGhostFlies() {
		// The ghost arrow is the arrow prefab that the inventory's arrow item fires, so ghosts and
		// real shots are the same ArrowBullet kind.
		GameObject arrow = ItemDatabase.instance.GetItem("arrow").prefab.GetComponent<_ArrowPower>().arrowPrefab;
		Equip<Enchant_Bounce>(0, e => e.ghostArrow = new[] { arrow });
		BoxCollider wall = new GameObject("Wall").AddComponent<BoxCollider>();
		wall.size = new Vector3(20, 6, 1);
		// The wall is 20 wide and 1 deep, 10 units along the player's back direction, on the same
		// side where the Fury test's arrow hits its enemy.
		wall.transform.position = Boot.player.transform.position - Boot.player.transform.forward * 10f;
		EngineLoop.Step(2);
		RangedTests.Shoot(0.8f);
		// The player steps aside, out of the way of the ghost flying back.
		PlayerGlobal.instance.SetPosition(Boot.player.transform.position + Boot.player.transform.right * 3f);
		EngineLoop.RunFor(0.3f);
		RangedTests.Shoot(0.8f);
		EngineLoop.RunFor(0.3f);
		// Two arrows that have each bounced once exist at the same moment, so the second shot
		// bounced while the first was still in the scene.
		Assert.Equal(2, System.Array.FindAll(Object.FindObjectsOfType<ArrowBullet>(), a => a.bounceCount == 1).Length);
	}
}
