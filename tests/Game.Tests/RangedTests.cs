// J9: ranged powers through WeaponOffhandControl, the _ArrowPower family and their bullets.
using System;
using System.IO;
using InControl;
using UnityEngine;
using Xunit;

public class RangedTests : GameTest {
	public RangedTests() {
		BoxCollider floor = new GameObject("Floor").AddComponent<BoxCollider>();
		floor.size = new Vector3(100, 1, 100);
		floor.center = new Vector3(0, -0.5f, 0);
		EngineLoop.RunFor(0.5f);
	}

	// Aims with the left trigger, holds the shoot button for a time, then lets go.
	static void Shoot(float hold) {
		InputManager.ActiveDevice.SetControl(InputControlType.LeftTrigger, 1);
		InputManager.ActiveDevice.SetControl(InputControlType.Action2, 1);
		EngineLoop.RunFor(hold);
		InputManager.ActiveDevice.SetControl(InputControlType.Action2, 0);
		EngineLoop.Step(3);
		InputManager.ActiveDevice.SetControl(InputControlType.LeftTrigger, 0);
	}

	[Fact]
	public void Explore() {
		var sw = new StringWriter(); var old = Console.Out; Console.SetOut(sw);
		try {
			DamageableCharacter d = MeleeTests.Enemy(6f);
			EngineLoop.Step(2);
			sw.WriteLine("charge " + UIArrowChargeBar.instance.GetChargeCount() + " fwd " + player.transform.forward);
			Shoot(0.8f);
			sw.WriteLine("charge " + UIArrowChargeBar.instance.GetChargeCount());
			foreach (ArrowBullet a in UnityEngine.Object.FindObjectsOfType<ArrowBullet>()) sw.WriteLine("arrow " + a.transform.position + " " + a.GetVelocity());
			for (int i = 0; i < 10; i++) {
				EngineLoop.Step(2);
				foreach (ArrowBullet a in UnityEngine.Object.FindObjectsOfType<ArrowBullet>()) sw.WriteLine("arrow " + a.transform.position + " " + a.GetVelocity() + " " + a.IsAlive());
			}
			sw.WriteLine("hp " + d.GetCurrentHealth() + " php " + player.GetComponent<Damageable>().GetCurrentHealth());
		} finally { Console.SetOut(old); File.WriteAllText("/tmp/t3/out2.txt", sw.ToString()); }
	}
}
