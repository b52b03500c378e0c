// J8: melee attacks through WeaponControl, the sword prefab's _Weapon attacks and the animation events.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MeleeTests : GameTest {
	[Fact]
	public void Explore() {
		var sw = new StringWriter(); var old = Console.Out; Console.SetOut(sw);
		try {
			BoxCollider floor = new GameObject("Floor").AddComponent<BoxCollider>();
			floor.size = new Vector3(100, 1, 100);
			floor.center = new Vector3(0, -0.5f, 0);
			EngineLoop.RunFor(0.5f);
			GameObject e = new GameObject("Enemy");
			e.layer = LayerMask.NameToLayer("Enemy");
			e.transform.position = player.transform.position + player.transform.forward * 1f;
			e.AddComponent<BoxCollider>();
			DamageableCharacter d = e.AddComponent<DamageableCharacter>();
			d.maxHealth = 5;
			EngineLoop.Step(2);
			WeaponAttackReferences w = player.GetComponentInChildren<WeaponAttackReferences>();
			sw.WriteLine("w " + w + " st " + w.lightAttack.slashTime + " wfwd " + w.transform.forward+ " " + w.transform.position);
			sw.WriteLine("hp " + d.GetCurrentHealth() + " fwd " + player.transform.forward);
			Input.SetKey(KeyCode.V, true);
			EngineLoop.Step(3);
			Input.SetKey(KeyCode.V, false);
			PlayerAnimation pa = player.GetComponentInChildren<PlayerAnimation>();
			sw.WriteLine("slashing " + pa.IsSlashing() + " attacking " + player.GetComponent<WeaponControl>().IsAttacking());
			pa.Anim_StartedSlash(); pa.Anim_SlashShowVisuals(); pa.Anim_SlashDamage();
			EngineLoop.Step(2);
			sw.WriteLine("hp " + d.GetCurrentHealth());
		} finally { Console.SetOut(old); File.WriteAllText("/tmp/t3/out.txt", sw.ToString()); }
	}
}
