// J8: melee attacks through WeaponControl, the sword prefab's _Weapon attacks and the animation events.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MeleeTests : GameTest {
	public MeleeTests() {
		BoxCollider floor = new GameObject("Floor").AddComponent<BoxCollider>();
		floor.size = new Vector3(100, 1, 100);
		floor.center = new Vector3(0, -0.5f, 0);
		EngineLoop.RunFor(0.5f);
	}

	// An enemy with health, standing at a distance in front of the player (whose root faces backwards).
	internal static DamageableCharacter Enemy(float distance, float health = 5f) {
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
		PlayerAnimation anim = Boot.player.GetComponentInChildren<PlayerAnimation>();
		anim.Anim_StartedSlash();
		anim.Anim_SlashShowVisuals();
		anim.Anim_SlashDamage();
		EngineLoop.RunFor(0.6f);
	}

	static void Tap(KeyCode key) {
		Input.SetKey(key, true);
		EngineLoop.Step(3);
		Input.SetKey(key, false);
	}

	[Fact]
	public void Explore() {
		var sw = new StringWriter(); var old = Console.Out; Console.SetOut(sw);
		try {
			DamageableCharacter d = Enemy(1f), far = Enemy(4f);
			EngineLoop.Step(2);
			WeaponControl wc = player.GetComponent<WeaponControl>();
			Tap(KeyCode.V);
			sw.WriteLine("attacking " + wc.IsAttacking());
			SwingClip();
			sw.WriteLine("hp " + d.GetCurrentHealth() + " far " + far.GetCurrentHealth() + " attacking " + wc.IsAttacking() + " pos " + player.transform.position);
			Inventory.instance.AddItem("stat_melee", 2, true);
			Tap(KeyCode.V);
			SwingClip();
			sw.WriteLine("hp " + d.GetCurrentHealth());
			Input.SetKey(KeyCode.B, true);
			EngineLoop.RunFor(1.5f);
			sw.WriteLine("charging " + wc.IsChargingHeavy());
			Input.SetKey(KeyCode.B, false);
			EngineLoop.Step(3);
			sw.WriteLine("heavy " + wc.IsAnyAttackActive());
			SwingClip();
			sw.WriteLine("hp " + d.GetCurrentHealth());
			DamageableCharacter e = Enemy(1.5f, 10f);
			player.transform.position += Vector3.up * 5;
			EngineLoop.Step(2);
			Tap(KeyCode.V);
			sw.WriteLine("plunging " + player.GetComponent<PlungingAttack>().IsPlunging());
			EngineLoop.RunFor(3f);
			sw.WriteLine("e hp " + e.GetCurrentHealth() + " pos " + player.transform.position + " php " + player.GetComponent<Damageable>().GetCurrentHealth() + " paused " + PlayerGlobal.instance.InputPaused());
		} finally { Console.SetOut(old); File.WriteAllText("/tmp/t3/out.txt", sw.ToString()); }
	}
}
