// Player movement through PlayerInputControl, the movement controls, the ground sensor, the roll, ladders and falls.
using UnityEngine;
using Xunit;

public class MovementTests : GameTest {
	public MovementTests() {
		BoxCollider floor = new GameObject("Floor").AddComponent<BoxCollider>();
		floor.size = new Vector3(100, 1, 100);
		// A box 1 unit tall centred at y = -0.5 spans y -1 to 0, so the floor's top face is at y =
		// 0, the height the movement checks compare against.
		floor.center = new Vector3(0, -0.5f, 0);
		// Half a second of engine time lets the player land on the floor before any test acts, so
		// the ground sensor already reports contact when a test starts.
		EngineLoop.RunFor(0.5f);
	}

	[Fact]
	public void HeldDirectionsMoveThePlayer() {
		Assert.True(player.GetComponent<GroundSensor>().IsOnGround());
		Input.SetKey(KeyCode.D, true);
		EngineLoop.RunFor(1f);
		Vector3 p = player.transform.position;
		// With D held for one second the player is expected between 1 and 3 units along +x. It
		// should stay within 0.05 of floor height, and z should be 0 to three decimals.
		Assert.InRange(p.x, 1f, 3f);
		Assert.InRange(p.y, -0.05f, 0.05f);
		Assert.Equal(0f, p.z, 3);
	}

	[Fact]
	public void ARollIsFastAndInvulnerableThenCoolsDown() {
		DashPower roll = player.GetComponent<DashPower>();
		Damageable health = player.GetComponent<Damageable>();
		Input.SetKey(KeyCode.W, true);
		// Two steps with W held get the player moving along +z. z records where the roll begins,
		// so the roll's distance can be measured from it.
		EngineLoop.Step(2);
		float z = player.transform.position.z;
		Input.SetKey(KeyCode.Space, true);
		// Three steps after Space goes down, the roll is expected to be under way, and the health
		// component to be invulnerable while it lasts.
		EngineLoop.Step(3);
		Assert.True(roll.IsDashing());
		Assert.True(health.IsInvul());
		// After 0.4 s more the roll has ended. It must have covered more than 3 units of z, and
		// its cooldown must now be running.
		EngineLoop.RunFor(0.4f);
		Assert.False(roll.IsDashing());
		Assert.True(player.transform.position.z - z > 3f);
		Assert.True(roll.IsOnCooldown());

		// A press during the cooldown does not roll; after it a new press does.
		Input.SetKey(KeyCode.Space, false);
		// Space is released for two steps so that the next press is seen as a new press rather
		// than a key still held from the roll.
		EngineLoop.Step(2);
		Input.SetKey(KeyCode.Space, true);
		EngineLoop.Step(2);
		Assert.False(roll.IsDashing());
		Input.SetKey(KeyCode.Space, false);
		// The test expects the cooldown to run out within this 0.4 s wait with Space up, so the
		// press that follows starts a new roll.
		EngineLoop.RunFor(0.4f);
		Input.SetKey(KeyCode.Space, true);
		EngineLoop.Step(3);
		Assert.True(roll.IsDashing());
	}

	[Fact]
	public void LaddersClimb() {
		GameObject canvas = new GameObject("Canvas");
		// The canvas uses its own transform as gameUiRoot. The prompt object stays inactive, and
		// its child holds the text and background that ButtonPrompt refers to; it becomes the
		// ladder's buttonPromptPrefab.
		canvas.AddComponent<UI_Canvas>().gameUiRoot = canvas.transform;
		GameObject prompt = new GameObject("Prompt");
		prompt.SetActive(false);
		GameObject contents = new GameObject("Contents");
		contents.transform.SetParent(prompt.transform);
		ButtonPrompt button = prompt.AddComponent<ButtonPrompt>();
		button.textPrompt = contents.AddComponent<TMPro.TextMeshProUGUI>();
		button.bgTrans = contents.AddComponent<RectTransform>();
		GameObject l = new GameObject("Ladder");
		// The ladder object is kept inactive while its height, prompt and trigger are set, so its
		// components start up with all of them in place.
		l.SetActive(false);
		Ladder ladder = l.AddComponent<Ladder>();
		ladder.height = 5;
		ladder.buttonPromptPrefab = prompt;
		BoxCollider area = l.AddComponent<BoxCollider>();
		area.isTrigger = true;
		area.size = new Vector3(1.8f, 5, 1.8f);
		// Size 1.8 × 5 × 1.8 centred at (0, 2.5, 0.8) spans y 0 to 5 and z -0.1 to 1.7. A player
		// standing at the origin is therefore already inside it.
		area.center = new Vector3(0, 2.5f, 0.8f);
		l.SetActive(true);
		LadderClimber climber = player.GetComponent<LadderClimber>();
		EngineLoop.Step(3);
		// Standing in the trigger is enough for this ladder to become the climber's current one,
		// before any key is pressed.
		Assert.Equal(ladder, climber.GetCurrentLadder());

		Input.SetKey(KeyCode.E, true);
		EngineLoop.Step(3);
		Assert.True(climber.IsClimbing());
		Input.SetKey(KeyCode.E, false);
		Input.SetKey(KeyCode.W, true);
		EngineLoop.RunFor(0.3f);
		float y = player.transform.position.y;
		Assert.True(y > 1f);
		// The climb has moved the player from its start at z 0 to about z 0.5, compared to one
		// decimal.
		Assert.Equal(0.5f, player.transform.position.z, 1);
		Input.SetKey(KeyCode.W, false);
		EngineLoop.RunFor(0.2f);
		Assert.True(climber.IsClimbing());
		// With W released the player stays on the ladder and stops rising. Precision 0 rounds both
		// values to whole numbers, so a y of 1.4 against 1.6 would fail (1 against 2).
		Assert.Equal(y, player.transform.position.y, 0);

		// Climbing past the top leaves the ladder area and ends the climb.
		Input.SetKey(KeyCode.W, true);
		EngineLoop.RunFor(1.5f);
		Assert.False(climber.IsClimbing());
	}

	[Fact]
	public void AFallReturnsToTheLastSafePosition() {
		BoxCollider hole = new GameObject("KillPlane").AddComponent<BoxCollider>();
		hole.isTrigger = true;
		// The trigger is 2 tall centred at y -20, spanning y -21 to -19. At 1000 wide it lies
		// under anything that falls off the 100-unit floor, whose edges are at x ±50.
		hole.transform.position = new Vector3(0, -20, 0);
		hole.size = new Vector3(1000, 2, 1000);
		DamagePlane plane = hole.gameObject.AddComponent<DamagePlane>();
		plane.fadeOutTime = 0.3f;
		plane.pauseTime = 0.2f;
		// Fade out, pause and fade in add up to 0.3 + 0.2 + 0.3 = 0.8 s, well inside the 3 s the
		// test waits after the fall.
		plane.fadeInTime = 0.3f;
		// The spawn stays the safe position until the player first leaves the ground: it drops onto the floor.
		player.transform.position = Vector3.up;
		EngineLoop.RunFor(0.5f);
		Input.SetKey(KeyCode.D, true);
		EngineLoop.RunFor(1f);
		Input.SetKey(KeyCode.D, false);
		EngineLoop.RunFor(1f);
		// The resting position after the walk is the one the fall is expected to return to.
		Vector3 safe = player.transform.position;
		float hp = player.GetComponent<Damageable>().GetCurrentHealth();
		// x = 150 is past the floor's edge at x 50, so there is nothing under the player.
		player.transform.position = new Vector3(150, 0, 0);
		EngineLoop.Step(5);
		Assert.False(player.GetComponent<GroundSensor>().IsOnGround());
		EngineLoop.RunFor(3f);
		Assert.True(Vector3.Distance(safe, player.transform.position) < 0.01f);
		// After 3 s the player is back within 0.01 of the recorded position, and exactly one point
		// of health has been lost to the fall.
		Assert.Equal(hp - 1, player.GetComponent<Damageable>().GetCurrentHealth());
	}

	[Fact]
	public void AMovingPlatformCarriesItsRider() {
		GameObject platform = new GameObject("Platform");
		BoxCollider box = platform.AddComponent<BoxCollider>();
		box.size = new Vector3(4, 0.5f, 4);
		// The 4 × 0.5 × 4 box centred 0.25 up spans y 0 to 0.5. It lies under the player at the
		// origin, with its top at y 0.5.
		box.center = new Vector3(0, 0.25f, 0);
		platform.AddComponent<MovingPlatform>();
		EngineLoop.RunFor(0.3f);
		Assert.True(player.GetComponent<MovingPlatformRider>().IsOnMovingPlatform());
		for (int i = 0; i < 30; i++) {
			// 30 steps of 0.05 move the platform 1.5 units along x. The rider is expected to end
			// between 1.3 and 1.55, so it may lag up to 0.2 behind.
			platform.transform.position += new Vector3(0.05f, 0, 0);
			EngineLoop.Step();
		}
		Assert.InRange(player.transform.position.x, 1.3f, 1.55f);
		// The rider stays on the platform's top face at y 0.5, compared to one decimal.
		Assert.Equal(0.5f, player.transform.position.y, 1);
	}
}
