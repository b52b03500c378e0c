// Traps and hazards: a trap fires on its timing or trigger and damages the player.
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds its trap from plain GameObjects in code, most of them inactive while their
/// fields are set and activated afterwards. It then advances time with EngineLoop.Step or RunFor
/// and checks positions, states and the player's health against a value saved in before.
/// </summary>
public class TrapTests : GameTest {
	/// <summary>
	/// Read fresh from the player's DamageablePlayer on each access, so a value stored in before
	/// can be compared with the health after time has run.
	/// </summary>
	float health => player.GetComponent<DamageablePlayer>().GetCurrentHealth();

	/// <summary>
	/// The spike is built inactive so its trigger collider, tween curve and timeToSpike are in
	/// place before activation runs its setup. The curve goes 0 → 1 → 0 over one unit of time and
	/// peaks at 0.5.
	/// </summary>
	static SingleSpike MakeSpike(Vector3 pos) {
		GameObject g = new GameObject("Spike");
		g.SetActive(false);
		g.transform.position = pos;
		g.AddComponent<BoxCollider>().isTrigger = true;
		SingleSpike spike = g.AddComponent<SingleSpike>();
		spike.tweenCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
		spike.timeToSpike = 1f;
		g.SetActive(true);
		return spike;
	}

	[Fact]
	public void SpikeTrapFiresOnItsTimingAndHurtsThePlayer() {
		player.transform.position = new Vector3(5f, 0f, 0f);
		EngineLoop.Step(5);
		float before = health;
		// Below the player's feet; only the top of its rise reaches them.
		float y = player.GetComponent<Collider>().bounds.min.y - 1.2f;
		// The spike sits at the player's x, so its rise lines up under the player.
		SingleSpike spike = MakeSpike(new Vector3(5f, y, 0f));
		GameObject g = new GameObject("SpikeTrap");
		g.SetActive(false);
		SpikeTrap trap = g.AddComponent<SpikeTrap>();
		trap.xSize = 1;
		trap.zSize = 1;
		// A one-by-one grid: spikeList holds one column whose array holds the single spike,
		// matching xSize and zSize of 1.
		trap.spikeList = new[] { new SpikeTrap.MultiDimensionalGameObject { array = new[] { spike } } };
		trap.delay = 0.5f;
		trap.repeatTime = 3f;
		// Activated only after delay and repeatTime are set; the 3-second repeat cannot come round
		// again within the 1.6 seconds this test runs.
		g.SetActive(true);

		// Waits the delay, holds at 20% for half a second, then rises along the curve.
		EngineLoop.RunFor(0.8f);
		// At 0.8 s the 0.5 s delay is over and the spike is in its hold. Its tip is 0.2 above
		// where it started, so it is 1.2 − 0.2 = 1.0 below the player's feet and health is still
		// unchanged.
		Assert.Equal(y + 0.2f, spike.transform.position.y, 3);
		Assert.Equal(before, health);
		EngineLoop.RunFor(0.8f);
		// By 1.6 s the rise has reached the feet, and exactly one point is expected to be lost
		// rather than one per frame of contact.
		Assert.Equal(before - 1f, health);
	}

	static BaseKey MakeKey(string name) {
		return new GameObject(name).AddComponent<BaseKey>();
	}

	[Fact]
	public void EyeLaserWakesOnItsKeyFiresAfterPrepAndStopsOnEndKey() {
		EngineLoop.Step(5);
		// The player's collider centre is the aim: the beam starts 10 units along −x from it and
		// looks along +x, straight at it.
		Vector3 target = player.GetComponent<Collider>().bounds.center;
		BaseKey wakeKey = MakeKey("WakeKey");
		BaseKey endKey = MakeKey("EndKey");

		GameObject eye = new GameObject("Eye");
		eye.SetActive(false);
		eye.AddComponent<BaseKey>();
		new GameObject("EyeMesh").AddComponent<SkinnedMeshRenderer>().transform.SetParent(eye.transform);
		GameObject bone = new GameObject("EyeBone");
		bone.transform.SetParent(eye.transform);
		// The eye is assembled inactive with a BaseKey of its own, a SkinnedMeshRenderer child and
		// the bone given as eyeBone, and its rotationTime is 1 s.
		EyeLaser eyeLaser = eye.AddComponent<EyeLaser>();
		eyeLaser.startKey = wakeKey;
		eyeLaser.endKey = endKey;
		eyeLaser.eyeBone = bone.transform;
		eyeLaser.rotationTime = 1f;
		GameObject beam = new GameObject("Laser");
		beam.transform.SetParent(eye.transform);
		beam.transform.position = target + new Vector3(-10f, 0f, 0f);
		beam.transform.rotation = Quaternion.LookRotation(Vector3.right);
		// The beam's first child, Scale, is the one read back through GetChild(0) to measure the
		// beam; PrepSphere is its second child.
		new GameObject("Scale").AddComponent<MeshRenderer>().transform.SetParent(beam.transform);
		new GameObject("PrepSphere").transform.SetParent(beam.transform);
		TrapLaser laser = beam.AddComponent<TrapLaser>();
		// The laser waits on the eye's own key, not on the wake key, so it starts only once the
		// eye has finished waking. Sharing endKey with the eye lets one unlock stop both.
		laser.startKey = eye.GetComponent<BaseKey>();
		laser.endKey = endKey;
		laser.nonBurster = true;
		laser.maxPrepTime = 0.5f;
		eye.SetActive(true);
		float before = health;

		// Asleep: no beam. The wake key starts the wake animation, whose end unlocks the eye's key.
		EngineLoop.RunFor(1f);
		Assert.False(laser.IsActive());
		wakeKey.Unlock();
		EngineLoop.Step(2);
		Assert.True(eye.GetComponent<Animator>().GetBool("wake"));
		// The test calls Anim_WokeUp itself in place of the wake animation's end.
		eyeLaser.Anim_WokeUp();
		EngineLoop.Step(2);
		Assert.True(laser.IsActive());
		// Active but still preparing: firing waits for maxPrepTime of 0.5 s.
		Assert.False(laser.IsLaserFiring());
		Assert.Equal(before, health);
		// 0.6 s is past the 0.5 s prep, so the beam fires and the player in its path loses one
		// point.
		EngineLoop.RunFor(0.6f);
		Assert.True(laser.IsLaserFiring());
		Assert.Equal(before - 1f, health);
		// With 10 units from the beam's origin to the collider centre, the Scale child's z is
		// expected at 9.5 to two decimals.
		Assert.Equal(9.5f, beam.transform.GetChild(0).localScale.z, 2);

		endKey.Unlock();
		EngineLoop.Step(2);
		Assert.False(laser.IsActive());
		// Unlocking endKey switches the laser off and locks the eye's key again.
		Assert.True(eye.GetComponent<BaseKey>().IsLocked());
	}

	[Fact]
	public void DamagePlaneFadesHurtsAndReturnsPlayerToSafeGround() {
		// Half a second runs first, and the player's position at that moment is where the test
		// expects the player to be put back.
		EngineLoop.RunFor(0.5f);
		Vector3 safe = player.transform.position;
		float before = health;
		GameObject pit = new GameObject("Pit");
		pit.transform.position = new Vector3(30f, -10f, 0f);
		pit.transform.localScale = new Vector3(10f, 1f, 10f);
		// The pit is a trigger box 10 wide, 1 high and 10 deep centred at y −10, and the crate and
		// then the player are put inside it.
		pit.AddComponent<BoxCollider>().isTrigger = true;
		DamagePlane plane = pit.AddComponent<DamagePlane>();
		plane.fadeOutTime = 0.5f;
		plane.pauseTime = 0.3f;
		plane.fadeInTime = 0.5f;
		GameObject crate = new GameObject("Crate");
		crate.transform.position = pit.transform.position;
		crate.AddComponent<BoxCollider>();
		crate.AddComponent<Rigidbody>().isKinematic = true;
		// A kinematic crate with 5 max health is expected to be dead within two steps of entering
		// the pit.
		DamageableCharacter crateHealth = crate.AddComponent<DamageableCharacter>();
		crateHealth.maxHealth = 5f;

		player.transform.position = new Vector3(30f, -10.5f, 0f);
		EngineLoop.Step(2);
		Assert.False(crateHealth.IsAlive());
		Assert.True(DamagePlane.killPlaneActive);
		Assert.False(PlayerGlobal.instance.CanCollide());
		Assert.True(ScreenFade.instance.IsFadingOut());
		// During the fade-out the player can't collide and is not yet hurt.
		Assert.Equal(before, health);
		EngineLoop.RunFor(0.6f);
		Assert.False(DamagePlane.killPlaneActive);
		// 0.6 s covers the 0.5 s fadeOutTime and part of the 0.3 s pause. By then the plane is no
		// longer active, one point is lost and the player is back within 0.01 of the safe spot.
		Assert.Equal(before - 1f, health);
		Assert.True(Vector3.Distance(safe, player.transform.position) < 0.01f);
		EngineLoop.RunFor(0.4f);
		// About 1.0 s has passed in all, which is past 0.5 + 0.3 = 0.8 s but short of 0.8 + 0.5 =
		// 1.3 s, so the fade is expected to be running but no longer outward.
		Assert.True(ScreenFade.instance.IsFading());
		Assert.False(ScreenFade.instance.IsFadingOut());
	}

	// The ember a fire lantern spits, as its prefab holds it.
	static GameObject emberPrefab() {
		// The ember is parented under Boot.prefabs and given a linear 0 → 1 curve, a Glow renderer
		// child and ground particles on itself.
		GameObject ember = new GameObject("Ember");
		ember.transform.SetParent(Boot.prefabs.transform);
		ember.AddComponent<SphereCollider>().radius = 0.3f;
		ember.AddComponent<Rigidbody>();
		FireEmber fe = ember.AddComponent<FireEmber>();
		fe.curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		fe.glow = new GameObject("Glow").AddComponent<MeshRenderer>();
		fe.glow.transform.SetParent(ember.transform);
		fe.groundParticles = ember.AddComponent<ParticleSystem>();
		return ember;
	}

	[Fact]
	public void FireLanternSpitsEmbersInRangeThatBurnThePlayer() {
		EngineLoop.Step(5);
		GameObject ember = emberPrefab();
		GameObject burn = new GameObject("Burn");
		burn.transform.SetParent(Boot.prefabs.transform);
		// The burn prefab's smoke and main particles are the same ParticleSystem; the test later
		// finds a BurnDebuff under the player.
		BurnDebuff debuff = burn.AddComponent<BurnDebuff>();
		debuff.particles = burn.AddComponent<ParticleSystem>();
		debuff.smokeParticles = debuff.particles;
		ember.GetComponent<FireEmber>().burnPrefab = burn;

		GameObject g = new GameObject("Lantern");
		g.SetActive(false);
		g.transform.position = new Vector3(40f, 0f, 0f);
		FireLantern lantern = g.AddComponent<FireLantern>();
		lantern.spawnObject = ember;
		lantern.spawnPoint = g.transform;
		lantern.timeBetweenWaves = 1f;
		lantern.popTimer = 0.2f;
		lantern.activationRange = 10f;
		// The lantern is set up inactive: one wave per second, 0.2 s between pops, and active only
		// within 10 units.
		g.SetActive(true);
		float before = health;

		// Out of range, nothing comes out.
		EngineLoop.RunFor(1.5f);
		Assert.Empty(Object.FindObjectsOfType<FireEmber>());
		player.transform.position = new Vector3(40f, 0f, 0f);
		// After 1.15 s in range one ember is out, and it has hit the player standing at the
		// lantern's own spot.
		EngineLoop.RunFor(1.15f);
		Assert.Single(Object.FindObjectsOfType<FireEmber>());
		Assert.Equal(before - 1f, health);
		// The wave's other embers land where the player no longer is.
		player.transform.position = new Vector3(36f, 0f, 0f);
		EngineLoop.RunFor(0.6f);
		// 0.6 s more brings the count to three, two more pops 0.2 s apart, while the player 4
		// units away takes no more damage.
		Assert.Equal(3, Object.FindObjectsOfType<FireEmber>().Length);
		Assert.Equal(before - 1f, health);
		// The first ember's burn leaves a BurnDebuff among the player's children.
		Assert.NotNull(player.GetComponentInChildren<BurnDebuff>());
	}

	[Fact]
	public void FireLanternWithoutAPopDelaySpitsItsWholeWave() {
		GameObject ember = emberPrefab();

		GameObject g = new GameObject("Lantern");
		g.SetActive(false);
		g.transform.position = new Vector3(-40f, 0f, 0f);
		FireLantern lantern = g.AddComponent<FireLantern>();
		lantern.spawnObject = ember;
		lantern.spawnPoint = g.transform;
		lantern.timeBetweenWaves = 1f;
		// popTimer is left unset, and a range of 45 lets the lantern wake without the player being
		// moved. All three embers of a wave are expected within 1.5 s.
		lantern.activationRange = 45f;
		g.SetActive(true);

		EngineLoop.RunFor(1.5f);
		Assert.Equal(3, Object.FindObjectsOfType<FireEmber>().Length);
	}

	[Fact]
	public void LaserBurstTrapChargesFiresAndRestsInTurn() {
		EngineLoop.Step(5);
		Vector3 target = player.GetComponent<Collider>().bounds.center;
		GameObject g = new GameObject("BurstTrap");
		g.SetActive(false);
		TrapLaserBurst burst = g.AddComponent<TrapLaserBurst>();
		burst.laserChargeTime = 0.3f;
		burst.laserActiveTime = 0.3f;
		// One cycle is 0.3 + 0.3 + 0.9 = 1.5 s of charge, fire and rest.
		burst.laserRechargeTime = 0.9f;
		GameObject beam = new GameObject("Laser");
		beam.transform.SetParent(g.transform);
		// The beam starts 8 units along −z from the player's centre with its default rotation, so
		// it looks along +z at the player.
		beam.transform.position = target + new Vector3(0f, 0f, -8f);
		new GameObject("Scale").AddComponent<MeshRenderer>().transform.SetParent(beam.transform);
		new GameObject("PrepSphere").transform.SetParent(beam.transform);
		TrapLaser laser = beam.AddComponent<TrapLaser>();
		g.SetActive(true);
		float before = health;

		// Nothing until the first cycle has passed, then a charge and a short burst.
		EngineLoop.RunFor(1.4f);
		Assert.True(laser.IsActive());
		Assert.False(laser.IsLaserFiring());
		Assert.Equal(before, health);
		EngineLoop.RunFor(0.55f);
		Assert.True(laser.IsLaserFiring());
		Assert.Equal(before - 1f, health);
		// At rest the beam is gone and hurts no more until the next cycle.
		EngineLoop.RunFor(0.8f);
		// At rest the Scale child is flattened to zero width on x.
		Assert.Equal(0f, beam.transform.GetChild(0).localScale.x);
		Assert.Equal(before - 1f, health);
	}

	[Fact]
	public void SpikeWaveWaitsForItsTriggerKeyAndEndsOnItsStopKey() {
		SingleSpike first = MakeSpike(new Vector3(60f, -5f, 0f));
		SingleSpike second = MakeSpike(new Vector3(61f, -5f, 0f));
		BaseKey trigger = new GameObject("Trigger").AddComponent<BaseKey>();
		BaseKey stop = new GameObject("Stop").AddComponent<BaseKey>();
		GameObject g = new GameObject("SpikeWave");
		g.SetActive(false);
		SpikeTrap trap = g.AddComponent<SpikeTrap>();
		trap.xSize = 2;
		trap.zSize = 1;
		trap.spikeList = new[] {
			new SpikeTrap.MultiDimensionalGameObject { array = new[] { first } },
			new SpikeTrap.MultiDimensionalGameObject { array = new[] { second } } };
		// Two columns of one spike each. autoWaveX sends the wave along x at spikeSpeed 1, and the
		// test unlocks triggerKey and stopKey by hand.
		trap.repeatTime = 5f;
		trap.spikeSpeed = 1f;
		trap.autoWaveX = true;
		trap.triggerKey = trigger;
		trap.stopKey = stop;
		g.SetActive(true);

		EngineLoop.RunFor(1f);
		// A full second with the trigger key locked leaves the first spike at its start.
		Assert.Equal(-5f, first.transform.position.y);
		trigger.Unlock();
		EngineLoop.RunFor(0.3f);
		// The wave reaches the first column at once and the second a second later.
		Assert.Equal(-4.8f, first.transform.position.y, 3);
		Assert.Equal(-5f, second.transform.position.y);
		stop.Unlock();
		EngineLoop.RunFor(2f);
		// The wave would reach the second column a second after the trigger. Unlocking the stop
		// key at 0.3 s and then waiting 2 s leaves it at −5, so the stop key ends the wave before
		// that column rises.
		Assert.Equal(-5f, second.transform.position.y);
	}

	// The pool as a fire room holds it, with a column prefab whose flames are on the column itself.
	[Fact]
	public void FireColumnPoolPutsOutItsColumnsAndALitColumnBurnsThePlayer() {
		EngineLoop.Step(5);
		GameObject column = new GameObject("FireColumn");
		column.transform.SetParent(Boot.prefabs.transform);
		column.AddComponent<BoxCollider>().isTrigger = true;
		column.AddComponent<ParticleSystem>();
		FireColumn prefab = column.AddComponent<FireColumn>();
		prefab.maxActiveTime = 1f;
		// Both curves are flat at 1, so a lit column is at its full 1 wide and 3 high from its
		// start.
		prefab.curveXZ = prefab.curveY = AnimationCurve.Linear(0f, 1f, 1f, 1f);
		prefab.maxWidth = 1f;
		prefab.maxHeight = 3f;
		GameObject g = new GameObject("FireColumnPool");
		g.SetActive(false);
		FireColumnPool pool = g.AddComponent<FireColumnPool>();
		// With baseCount 3, activating the pool makes three columns from the prefab as its own
		// children, all inactive.
		pool.baseCount = 3;
		pool.fireColumnPrefab = column;
		g.SetActive(true);
		EngineLoop.Step(2);
		// The true argument includes inactive children, which all pooled columns are at this
		// point.
		FireColumn[] columns = g.GetComponentsInChildren<FireColumn>(true);
		Assert.Equal(3, columns.Length);
		Assert.All(columns, c => Assert.False(c.gameObject.activeSelf));
		float before = health;

		FireColumn lit = FireColumnPool.pool.GetFireColumn();
		// The column comes from the static FireColumnPool.pool. Spawned at the player's position,
		// it plays its particles and takes one point within two steps.
		lit.SpawnAt(player.transform.position);
		EngineLoop.Step(2);
		Assert.True(lit.GetComponent<ParticleSystem>().isPlaying);
		Assert.Equal(before - 1f, health);
		// Its time over, it goes out again.
		EngineLoop.RunFor(1.1f);
		// 1.1 s is past maxActiveTime of 1 s.
		Assert.False(lit.gameObject.activeSelf);
	}

	// A laser rotator with no key of its own slows to a stop once all its switches are on.
	[Fact]
	public void LaserRotatorWithoutItsOwnKeyStopsWhenItsSwitchesAreOn() {
		BaseKey a = new GameObject("SwitchA").AddComponent<BaseKey>();
		BaseKey b = new GameObject("SwitchB").AddComponent<BaseKey>();
		GameObject g = new GameObject("LaserRotator");
		g.SetActive(false);
		RotatorLaser rotator = g.AddComponent<RotatorLaser>();
		// The rotator itself has no key; its two linked switches are its only inputs.
		rotator.linkedSwitches = new[] { a, b };
		rotator.maxSpeed = 90f;
		g.SetActive(true);
		EngineLoop.Step(2);
		a.Unlock();
		b.Unlock();
		// 3.5 s with both switches unlocked lets the speed fall from maxSpeed 90 to exactly 0 and
		// the rotator report finished.
		EngineLoop.RunFor(3.5f);
		Assert.True(rotator.IsFinished());
		Assert.Equal(0f, rotator.speed);
	}
}
