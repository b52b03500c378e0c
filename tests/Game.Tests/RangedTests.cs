// Ranged powers through WeaponOffhandControl, the _ArrowPower family and their bullets.
using System;
using InControl;
using UnityEngine;
using Xunit;

public class RangedTests : GameTest {
	public RangedTests() {
		BoxCollider floor = new GameObject("Floor").AddComponent<BoxCollider>();
		floor.size = new Vector3(100, 1, 100);
		floor.center = new Vector3(0, -0.5f, 0);
		// The floor is the same as in the movement tests: its top face is at y = 0, with half a
		// second to settle.
		EngineLoop.RunFor(0.5f);
	}

	// Aims with the left trigger, holds the shoot button for a time, then lets go.
	internal static void Shoot(float hold) {
		// The left trigger goes down before the shoot button and comes up only three steps after
		// the button's release, so the release happens while still aiming.
		InputManager.ActiveDevice.SetControl(InputControlType.LeftTrigger, 1);
		InputManager.ActiveDevice.SetControl(InputControlType.Action2, 1);
		// hold is how long the shot charges. Every caller passes 0.8 s, which is longer than the
		// 0.5 s timeForFullCharge that Equip gives each power.
		EngineLoop.RunFor(hold);
		InputManager.ActiveDevice.SetControl(InputControlType.Action2, 0);
		EngineLoop.Step(3);
		InputManager.ActiveDevice.SetControl(InputControlType.LeftTrigger, 0);
	}

	// An offhand power as its prefab holds it (the power with a mesh, and the bullet it fires), equipped.
	internal static TPower Equip<TPower, TBullet>(string id, Action<TPower, TBullet> setUp = null) where TPower : _ArrowPower where TBullet : ArrowBullet {
		GameObject bullet = new GameObject(id + "Bullet");
		bullet.transform.SetParent(Boot.prefabs.transform);
		bullet.layer = LayerMask.NameToLayer("PlayerBullets");
		bullet.AddComponent<SphereCollider>().radius = 0.2f;
		bullet.AddComponent<Rigidbody>();
		TBullet shot = bullet.AddComponent<TBullet>();
		shot.arrowRenderer = bullet.AddComponent<MeshRenderer>();
		shot.shootSpeed = 40f;
		shot.isFromPlayer = true;
		GameObject power = new GameObject(id);
		power.transform.SetParent(Boot.prefabs.transform);
		new GameObject("Mesh").AddComponent<MeshRenderer>().transform.SetParent(power.transform);
		TPower p = power.AddComponent<TPower>();
		p.arrowPrefab = bullet;
		p.timeForFullCharge = 0.5f;
		// setUp runs after the defaults above, so a test can override them or fill in the fields
		// its power or bullet type uses.
		setUp?.Invoke(p, shot);
		InventoryItem item = new GameObject(id).AddComponent<InventoryItem>();
		item.id = id;
		item.itemType = InventoryItem.Type.EquipLeftHand;
		item.prefab = power;
		item.transform.SetParent(ItemDatabase.instance.transform);
		// data is rebuilt from every InventoryItem under the database. Items registered by earlier
		// Equip calls in the same test therefore stay listed alongside this one.
		ItemDatabase.instance.data = ItemDatabase.instance.GetComponentsInChildren<InventoryItem>();
		PlayerEquipment.instance.SetLeftHandWeapon(id);
		EngineLoop.Step(2);
		// The power is looked up under Boot.player, so the component returned is a different
		// object from p, which stays under Boot.prefabs.
		return Boot.player.GetComponentInChildren<TPower>();
	}


	/// <summary>
	/// The hookshot pulls at most 20 units over at most 0.5 s. Its chain mesh object and chain
	/// LineRenderer are children of the power.
	/// </summary>
	static Hookshot EquipHookshot() => Equip<Hookshot, HookshotArrow>("hookshot", (h, b) => {
		h.maxPullDistance = 20f;
		h.maxPullTime = 0.5f;
		h.chainObject = new GameObject("Chain");
		h.chainObject.AddComponent<MeshRenderer>();
		h.chainObject.transform.SetParent(h.transform);
		new GameObject("ChainLine").AddComponent<LineRenderer>().transform.SetParent(h.transform);
	});

	/// <summary>
	/// FindObjectsOfType finds active objects only. It counts every ArrowBullet, including
	/// subclasses such as BombArrow, so the tests use it to see arrows drawn and gone.
	/// </summary>
	static int Arrows() => UnityEngine.Object.FindObjectsOfType<ArrowBullet>().Length;

	[Fact]
	public void AnArrowFliesDamagesAndSpendsEnergyThatAMeleeHitRefills() {
		DamageableCharacter enemy = MeleeTests.Enemy(6f);
		EngineLoop.Step(2);
		// A fresh test starts with a charge count of 4. The shot costs one, and the melee hit
		// below brings it back to 4.
		Assert.Equal(4f, UIArrowChargeBar.instance.GetChargeCount());
		Shoot(0.8f);
		Assert.Equal(3f, UIArrowChargeBar.instance.GetChargeCount());
		EngineLoop.RunFor(0.5f);
		// The arrow has hit and then left the scene. Health 4 after it and 3 after the slash means
		// each hit here takes 1.
		Assert.Equal(4f, enemy.GetCurrentHealth());
		Assert.Equal(0, Arrows());

		// The enemy is moved one unit from the player against its forward vector, where the slash
		// is expected to land.
		enemy.transform.position = player.transform.position - player.transform.forward;
		MeleeTests.Slash();
		Assert.Equal(3f, enemy.GetCurrentHealth());
		Assert.Equal(4f, UIArrowChargeBar.instance.GetChargeCount());
	}

	[Fact]
	public void WithoutEnergyNoArrowIsDrawn() {
		DamageableCharacter enemy = MeleeTests.Enemy(6f);
		UIArrowChargeBar.instance.LoseCharge(4);
		// Losing 4 and then 1 from a count of 4 leaves 0, not -1, so the bar does not go below
		// zero.
		UIArrowChargeBar.instance.LoseCharge(1);
		Assert.Equal(0f, UIArrowChargeBar.instance.GetChargeCount());
		InputManager.ActiveDevice.SetControl(InputControlType.LeftTrigger, 1);
		InputManager.ActiveDevice.SetControl(InputControlType.Action2, 1);
		// Even with 0.8 s held, longer than a full charge, no arrow appears while the count is
		// zero.
		EngineLoop.RunFor(0.8f);
		Assert.Equal(0, Arrows());
		InputManager.ActiveDevice.SetControl(InputControlType.Action2, 0);
		InputManager.ActiveDevice.SetControl(InputControlType.LeftTrigger, 0);
		EngineLoop.RunFor(0.5f);
		// 5 is the health that one hit takes down to 4 in the other tests, so nothing reached the
		// enemy.
		Assert.Equal(5f, enemy.GetCurrentHealth());
	}

	[Fact]
	public void ABombExplodesAroundWhereItLands() {
		GameObject boom = new GameObject("Explosion");
		boom.transform.SetParent(Boot.prefabs.transform);
		Explosion explosion = boom.AddComponent<Explosion>();
		explosion.damageRadius = 3f;
		explosion.damage = 3f;
		// The blast deals a base 3 damage within radius 3, only to colliders on the Enemy layer.
		// BombArrow gets this object as its impactPrefab.
		explosion.layerMask = LayerMask.GetMask("Enemy");
		Equip<ArrowBomb, BombArrow>("bombs", (b, a) => a.impactPrefab = boom);
		DamageableCharacter hit = MeleeTests.Enemy(6f, 10f), near = MeleeTests.Enemy(8f, 10f), far = MeleeTests.Enemy(14f, 10f);
		Inventory.instance.AddItem("stat_magic", 1, true);
		Shoot(0.8f);
		EngineLoop.RunFor(1f);
		// The bomb's own hit, then the blast at 1.2 times for one magic level.
		Assert.Equal(10f - 1.2f - 3.6f, hit.GetCurrentHealth(), 3);
		Assert.Equal(10f - 3.6f, near.GetCurrentHealth(), 3);
		// far is the only enemy left at full health, outside the blast.
		Assert.Equal(10f, far.GetCurrentHealth());
	}

	[Fact]
	public void AFireballBurnsThroughEveryEnemyOnItsPath() {
		Equip<ArrowFireBlast, FireArrow>("fire", (f, a) => {
			a.visualRoot = new GameObject("Visual").transform;
			a.visualRoot.SetParent(a.transform);
			a.mRend = a.mRend2 = new MeshRenderer[0];
			a.damageType = Damageable.DamageType.Fire;
			// The fire arrow gets an empty visual root, empty renderer arrays, the Fire damage
			// type and the Enemy layer mask it uses to find what it passes through.
			a.enemyLayer = LayerMask.GetMask("Enemy");
		});
		DamageableCharacter first = MeleeTests.Enemy(6f), second = MeleeTests.Enemy(10f);
		Shoot(0.8f);
		EngineLoop.RunFor(0.6f);
		Assert.Equal(4f, first.GetCurrentHealth());
		Assert.Equal(4f, second.GetCurrentHealth());
		// Both enemies lose the same 1 from a single shot, and the bar drops by only one charge.
		Assert.Equal(3f, UIArrowChargeBar.instance.GetChargeCount());
	}

	[Fact]
	public void TheHookshotPullsThePlayerToAPostButNotToAWall() {
		Hookshot hook = EquipHookshot();
		GameObject post = new GameObject("Post");
		post.layer = LayerMask.NameToLayer("Hookshot");
		post.AddComponent<BoxCollider>().center = Vector3.up;
		// The post is on the Hookshot layer, 10 units ahead along +z, with a default unit box
		// centred one unit up.
		post.transform.position = player.transform.position + new Vector3(0, 0, 10);
		Shoot(0.8f);
		// Right after release, player input is paused while the pull runs.
		Assert.True(PlayerGlobal.instance.InputPaused());
		EngineLoop.RunFor(1f);
		// Short of the post's face (at 9.5): one unit before the hook's contact, 90% of the way.
		Assert.InRange(player.transform.position.z, 7.5f, 8.6f);
		Assert.False(hook.IsPullingPlayer());
		Assert.False(PlayerGlobal.instance.InputPaused());
		// After a successful pull the charge count stands at 4, not the 3 a plain arrow leaves.
		Assert.Equal(4f, UIArrowChargeBar.instance.GetChargeCount());

		post.layer = LayerMask.NameToLayer("World");
		post.transform.position = player.transform.position + new Vector3(0, 0, 10);
		float z = player.transform.position.z;
		Shoot(0.8f);
		EngineLoop.RunFor(1f);
		// On the World layer the same post gives no pull: z is unchanged to two decimals, and
		// input is free again.
		Assert.Equal(z, player.transform.position.z, 2);
		Assert.False(hook.IsPullingPlayer());
		Assert.False(PlayerGlobal.instance.InputPaused());
	}

	[Fact]
	public void AFullyChargedSpreadShotWithAnEvenCountDrawsEveryArrow() {
		Equip<ArrowSpreadShot, ArrowBullet>("spread", (s, a) => {
			s.maxArrows = 4;
			// Four arrows spread over 10 degrees: an even count, the case this test covers.
			s.spreadAngle = 10f;
		});
		InputManager.ActiveDevice.SetControl(InputControlType.LeftTrigger, 1);
		InputManager.ActiveDevice.SetControl(InputControlType.Action2, 1);
		EngineLoop.RunFor(0.8f);
		// All four arrows exist after 0.8 s of charge while the button is still held, before any
		// release.
		Assert.Equal(4, Arrows());
		InputManager.ActiveDevice.SetControl(InputControlType.Action2, 0);
		EngineLoop.Step(3);
		InputManager.ActiveDevice.SetControl(InputControlType.LeftTrigger, 0);
		// After release the whole spread has cost one charge, taking the count from 4 to 3.
		Assert.Equal(3f, UIArrowChargeBar.instance.GetChargeCount());
	}
}
