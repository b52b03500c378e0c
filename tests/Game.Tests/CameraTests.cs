// The camera follows the player and the focus points it enters; zoom and shake apply and end.
using Cinemachine;
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact moves the player or calls the camera helpers, then reads the rig's position and the
/// virtual camera's field of view.
/// </summary>
public class CameraTests : GameTest {
	CameraMovementControl rig => CameraMovementControl.instance;
	/// <summary>
	/// The field of view is read from the Cinemachine lens under the rig, not from Camera.main.
	/// </summary>
	float fov => rig.GetComponentInChildren<CinemachineVirtualCamera>().m_Lens.FieldOfView;

	/// <summary>
	/// This keeps the player's height and puts z at 0. Three seconds outlast the 0.5-second
	/// transitions, so the camera has settled.
	/// </summary>
	void moveTo(float x) {
		player.transform.position = new Vector3(x, player.transform.position.y, 0f);
		EngineLoop.RunFor(3f);
	}

	[Fact]
	public void CameraFollowsPlayerAndFocusAreas() {
		GameObject area = new GameObject("FocusArea");
		area.transform.position = new Vector3(20f, 0f, 0f);
		area.AddComponent<BoxCollider>().isTrigger = true;
		area.transform.localScale = new Vector3(4f, 4f, 4f);
		CameraFocusAreaPoint point = area.AddComponent<CameraFocusAreaPoint>();
		point.trackTransform = new GameObject("Target").transform;
		point.trackTransform.position = new Vector3(20f, 0f, 10f);
		// At strength 0.5 the camera should sit halfway from the player's z of 0 to the target's z
		// of 10, which is z 5.
		point.strength = 0.5f;
		point.transitionTime = 0.5f;
		point.tweenCurve = AnimationCurve.Linear(0, 0, 1, 1);
		CameraZoomArea zoom = area.AddComponent<CameraZoomArea>();
		zoom.transitionTime = 0.5f;
		zoom.zoomFov = 4f;
		zoom.tweenCurve = AnimationCurve.Linear(0, 0, 1, 1);

		// At x 8 the player is outside the area, which spans x 18 to 22, so the resting field of
		// view of 7 applies.
		moveTo(8f);
		Assert.Equal(8f, rig.transform.position.x, 1);
		Assert.Equal(0f, rig.transform.position.z, 1);
		Assert.Equal(7f, fov, 2);

		// Inside the area the camera is drawn halfway to its target and zooms in.
		moveTo(20f);
		Assert.Equal(20f, rig.transform.position.x, 1);
		Assert.Equal(5f, rig.transform.position.z, 1);
		Assert.Equal(4f, fov, 2);

		moveTo(0f);
		Assert.Equal(0f, rig.transform.position.x, 1);
		Assert.Equal(0f, rig.transform.position.z, 1);
		Assert.Equal(7f, fov, 2);
	}

	[Fact]
	public void ShakeAndHitZoomEnd() {
		Transform cam = Camera.main.transform;
		Vector3 rest = cam.localPosition;
		ScreenShake.ShakeXY(10f, 10f, 20);
		EngineLoop.Step(2);
		Assert.NotEqual(rest, cam.localPosition);
		EngineLoop.RunFor(1f);
		// Once the shake ends, the camera returns exactly to its rest position.
		Assert.Equal(rest, cam.localPosition);

		// A hit zoom narrows the view and eases back; a weaker shake does not replace a stronger one.
		FovZoom.instance.ZoomTemp(0.2f, 0.5f);
		EngineLoop.Step(1);
		// The view narrows to 5.6 after one frame: 7 reduced by 0.2 of itself.
		Assert.Equal(5.6f, fov, 2);
		EngineLoop.RunFor(1f);
		Assert.Equal(7f, fov, 2);
		FovZoom.instance.Shake(2f, 30);
		FovZoom.instance.Shake(1f, 300);
		EngineLoop.Step(5);
		Assert.True(fov < 7f);
		EngineLoop.RunFor(1f);
		Assert.Equal(7f, fov, 2);
	}

	[Fact]
	public void AHitZoomComesAgainAfterTheLastOneEnded() {
		// The first zoom is left to end completely, so the second starts from the resting view.
		FovZoom.instance.ZoomTemp(0.2f, 0.5f);
		EngineLoop.RunFor(1f);
		Assert.Equal(7f, fov, 2);
		FovZoom.instance.ZoomTemp(0.2f, 0.5f);
		EngineLoop.Step(1);
		Assert.Equal(5.6f, fov, 2);
	}

	[Fact]
	public void CameraHoldsHeightInTheAirAndFocusObjectsFade() {
		moveTo(0f);
		float y = rig.transform.position.y;
		player.transform.position += Vector3.up * 3f;
		// Kinematic keeps the player 3 units up, so the rig's height can be checked while the
		// player is in the air.
		player.GetComponent<Rigidbody>().isKinematic = true;
		EngineLoop.RunFor(1f);
		Assert.Equal(y, rig.transform.position.y, 1);

		// A focus object pulls the camera until it is killed.
		CameraFocusObject obj = new GameObject("Focus").AddComponent<CameraFocusObject>();
		obj.transform.position = new Vector3(10f, y, 0f);
		obj.strength = 1f;
		EngineLoop.RunFor(1f);
		// At strength 1 the focus object pulls the camera all the way to its x of 10.
		Assert.Equal(10f, rig.transform.position.x, 1);
		obj.Kill(0.5f);
		EngineLoop.RunFor(1f);
		// Kill fades the pull over 0.5 seconds and then disables the component, letting the camera
		// return to the player.
		Assert.False(obj.enabled);
		Assert.Equal(0f, rig.transform.position.x, 1);
	}

	[Fact]
	public void TheConsoleButtonStartsAndEndsPhotoMode() {
		Camera cam = Camera.main;
		float fov0 = cam.fieldOfView;
		Input.SetButton("Console", true);
		EngineLoop.RunFor(0.5f);
		// Photo mode stops game time and disables the rig.
		Assert.Equal(0f, Time.timeScale);
		Assert.False(rig.enabled);
		Assert.Equal(100f, UI_Control.instance.topLeftUI.anchoredPosition.y, 1);
		// The wheel zooms while the game stands still.
		Input.Scroll(new Vector2(0f, 5f));
		EngineLoop.Step();
		// The wheel still zooms at a time scale of 0, one degree per scroll unit here.
		Assert.Equal(fov0 - 5f, cam.fieldOfView, 3);

		// The button is released for a frame so the next press counts as a new press and ends
		// photo mode.
		Input.SetButton("Console", false);
		EngineLoop.Step();
		Input.SetButton("Console", true);
		EngineLoop.RunFor(0.5f);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(rig.enabled);
		Assert.Equal(-50f, UI_Control.instance.topLeftUI.anchoredPosition.y, 1);
	}
}
