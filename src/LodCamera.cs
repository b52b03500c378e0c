/*
 * Smoothly changes a focus camera's tracking strength and the global base zoom. Both changes are
 * shaped by the same animation curve. Update advances two independent tweens, one for strength and
 * one for zoom.
 */
using Cinemachine;
using UnityEngine;

public class LodCamera : MonoBehaviour
{
	public CameraFocusObjectLimited cam;

	private float targetTrackingPower;

	private float lerpTime;

	private float lerpStart;

	private float tween;

	public AnimationCurve curve;

	private float baseFov = 7f;

	private float zoomFov = 7f;

	private float startFov;

	private float zoomTween = 1f;

	private void Start()
	{
		if (this.cam == null)
		{
			this.cam = base.GetComponent<CameraFocusObjectLimited>();
		}
		// Starting at the camera's current strength keeps the first applied value from jumping.
		this.lerpStart = this.cam.strength;
		this.targetTrackingPower = this.cam.strength;
	}

	public void SetCameraTrackingPower(float newPower, float lerpTime = 0f)
	{
		this.lerpStart = this.cam.strength;
		this.targetTrackingPower = newPower;
		Debug.Log("SET CAM STR: " + newPower.ToString() + " from: " + this.lerpStart.ToString());
		// A non-positive duration snaps the strength straight away and ends the tween.
		if (lerpTime <= 0f)
		{
			this.lerpStart = newPower;
			this.tween = 1f;
			this.cam.strength = newPower;
		}
		else
		{
			// Update then adds deltaTime / lerpTime each frame. For example, lerpTime 2 at 0.016 s
			// per frame adds 0.008, so the tween lasts about 125 frames.
			this.tween = 0f;
		}
		this.lerpTime = lerpTime;
	}

	public void ZoomOut()
	{
		Debug.Log("ZOOM OUT");
		// Zooming out always starts from 7, however far a previous tween had got.
		this.startFov = this.baseFov;
		this.zoomFov = 9.5f;
		this.zoomTween = 0f;
	}

	private void updateZoom()
	{
		if (this.zoomTween < 1f)
		{
			// The zoom tween has no duration scale, so each zoom takes about one second.
			this.zoomTween += Time.deltaTime;
			FovZoom.instance.SetCurrentBaseZoom(Mathf.Lerp(this.startFov, this.zoomFov, this.curve.Evaluate(this.zoomTween)));
		}
	}

	public void ResetZoom()
	{
		Debug.Log("ZOOM RESET");
		// The reset starts from the last zoom target, not from the zoom value currently applied.
		this.startFov = this.zoomFov;
		this.zoomFov = this.baseFov;
		this.zoomTween = 0f;
	}

	private void Update()
	{
		this.updateZoom();
		if (this.tween < 1f)
		{
			if (this.lerpTime <= 0f)
			{
				this.tween = 1f;
			}
			else
			{
				this.tween += Time.deltaTime / this.lerpTime;
			}
			this.applyStrength();
		}
	}

	private void applyStrength()
	{
		Debug.Log(string.Concat(new object[]
		{
			"Apply CAM: ",
			this.lerpStart,
			"  ",
			this.targetTrackingPower,
			"  ",
			this.tween
		}));
		this.cam.strength = Mathf.Lerp(this.lerpStart, this.targetTrackingPower, this.curve.Evaluate(this.tween));
	}
}
