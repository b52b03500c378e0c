/*
 * Drives a beam that stretches from this object to the first thing straight ahead, up to 100 units
 * away. StartLaser and StopLaser only set a flag. Each physics step, FixedUpdate reads that flag
 * to pick the target thickness and to shake the screen while the beam is on.
 */
using UnityEngine;

public class LaserGeneric : MonoBehaviour
{
	private void Start()
	{
		this.laserMesh = base.GetComponentInChildren<MeshRenderer>();
		this.currentThickness = this.minThickness;
	}

	private void OnDisable()
	{
	}

	private void FixedUpdate()
	{
		if (this.isActive)
		{
			ScreenShake.ShakeXY(3f, 3f, 8, 0f, null);
			this.updateLaserHit(this.maxThickness);
			return;
		}
		this.updateLaserHit(this.minThickness);
	}

	private void updateLaserHit(float thickness)
	{
		// The blend factor is 25 times the step length, so at a 0.02 s step the thickness closes
		// half the gap each step: from 0.1 toward 0.4 it goes 0.25, then 0.325.
		this.currentThickness = Mathf.Lerp(this.currentThickness, thickness, Time.fixedDeltaTime * 25f);
		RaycastHit raycastHit;
		// When the ray hits nothing, the scale and the light keep their last values.
		if (Physics.Raycast(base.transform.position, base.transform.forward, out raycastHit, 100f))
		{
			// The z scale equals the hit distance, which stretches the beam mesh to the surface
			// along local forward.
			base.transform.localScale = new Vector3(this.currentThickness, this.currentThickness, raycastHit.distance);
			if (this.laserHitLight)
			{
				this.laserHitLight.transform.position = raycastHit.point + Vector3.up * 0.5f;
			}
		}
	}

	private void playLaser()
	{
		if (!this.playSound)
		{
			this.playSound = true;
			SoundEngine.Event("LaserLoop", base.gameObject);
		}
	}

	private void stopLaser()
	{
		if (this.playSound)
		{
			this.playSound = false;
			SoundEngine.Event("LaserStop", base.gameObject);
		}
	}

	public void StopLaser()
	{
		this.isActive = false;
	}

	public void StartLaser()
	{
		ScreenShake.Recoil(base.transform.right, 20f, 12, null);
		this.isActive = true;
	}

	private Light laserHitLight;

	private MeshRenderer laserMesh;

	public float minThickness = 0.1f;

	public float maxThickness = 0.4f;

	private float currentThickness;

	private bool isActive;

	private bool playSound;
}
