/*
 * Drives a charging laser. StartShoot saves the current ambient light and room light intensity.
 * Update then raises charge from 0 to 1 over chargeTime seconds, growing a charge sphere, shaking
 * the screen and raising chromatic aberration, and laserFire runs when charge reaches 1. Meanwhile
 * FixedUpdate steers a target point toward the player and sizes the beam by raycast. At full
 * charge it damages a Player-tagged collider near that point. EndShoot clears active, so Update
 * fades charge and shrinks the beam away. StopAll also restores the saved lighting.
 */
using UnityEngine.Rendering.PostProcessing;
using UnityEngine;


public class RedeemerLaser : MonoBehaviour
{
	public float chargeTime;

	public Color roomAmbience;
	public float roomLightStrength;
	public Light roomLight;

	public Transform startLaserPos;

	private float targetScale;

	// initial environment settings
	private Color startAmbience;
	private float startLightStrength;

	private float charge;

	private bool active;
	public MeshRenderer chargeSphere;
	public Transform beam;
	public float trackSpeed;
	public ParticleSystem laserParticles;
	public Transform laserTarget;

	private Vector3 vScale;
	public Light theLight;
	public Light laserEndLight;
	/// <summary>
	/// This is the aberration target once fully charged. While charging the target is only charge *
	/// 0.2, and after stopping it fades as charge * this value.
	/// </summary>
	private float maxChromatic = 0.7f;
	public Redeemer master;
	public GameObject altMaster;

	private float laserThickness;

	/// <summary>
	/// Multiplies the charge sphere size. It starts at 1, and trackPlayer eases it down at one unit
	/// per second to a floor of 0.5.
	/// </summary>
	private float fireScale = 1f;
	/// <summary>
	/// Converts the nearest hit distance into the beam's z scale.
	/// </summary>
	private float laserScale = 0.8f;

	private Vector3 velocity;
	public float acceleration;
	public float friction;

	private Vector3 laserPos;
	/// <summary>
	/// Preallocated buffers for the NonAlloc queries; results beyond 50 entries are not returned.
	/// </summary>
	RaycastHit[] hitInfoOut = new RaycastHit[50];
	Collider[] colliderList = new Collider[50];

	private Vector3 laserScaleVector;
	private bool started = false;

	private float shakeTimer;

	// Start is called before the first frame update
	void Start()
	{
		theLight.enabled = false;
		laserEndLight.enabled = false;
	}

	ChromaticAberration chromatic;
	private float chromaValue;

	// Update is called once per frame
	void Update()
	{
		if (active)
		{
			// Example: with chargeTime 2, charge grows 0.5 per second and reaches 1 after two
			// seconds. laserFire then runs once and clamps charge to exactly 1.
			if (charge < 1)
			{
				updateChromatic(charge * 0.2f);
				charge += Time.deltaTime / chargeTime;
				if (charge >= 1)
				{
					laserFire();
				}
				else
				{
					ScreenShake.Shake(charge * 5, 12, 0);
				}
			}
			else
			{
				updateChromatic(maxChromatic);
				// Only laserFire sets shakeTimer, to 0.075 seconds. Once it has counted down, a
				// small recoil is applied every frame while firing.
				if (shakeTimer <= 0)
				{
					ScreenShake.Recoil(beam.transform.forward, 2.0f, 6);
				}
				else
				{
					shakeTimer -= Time.deltaTime;
				}
			}

			updateSphere();

			// Thickness grows 3 per second, so the beam takes about a third of a second to reach
			// full width, possibly overshooting 1 slightly.
			if (laserThickness < 1)
			{
				laserThickness += Time.deltaTime * 3;
			}

			laserParticles.transform.position = laserPos;
			laserParticles.transform.forward = beam.up;

			laserEndLight.transform.position = laserPos + Vector3.up * 2;
			if (laserEndLight.range < 15)
			{
				laserEndLight.range = Mathf.Lerp(laserEndLight.range, 15, Time.deltaTime * 10f);
			}

			// point laser at player
			beam.LookAt(laserPos);
		}
		else
		{
			if (charge > 0)
			{
				// After stopping, charge drains 2 per second, so from 1 it is gone in half a
				// second. The aberration below and the lights in updateLights fade with it.
				charge -= Time.deltaTime * 2;
			}
			else
			{
				charge = 0;
			}
			updateChromatic(charge * maxChromatic);
			if (laserEndLight.enabled)
			{
				laserEndLight.range -= Time.deltaTime * 20;
				if (laserEndLight.range <= 0)
				{
					laserEndLight.enabled = false;
				}
			}

			// This runs only while the beam object is shown. Thickness shrinks 4 per second, and
			// beam and sphere are hidden once it reaches zero.
			if (beam.gameObject.activeInHierarchy)
			{
				chargeSphere.transform.localScale = Vector3.one * laserThickness;

				if (laserThickness > 0)
				{
					laserThickness -= Time.deltaTime * 4;
				}
				laserScaleVector.x = laserThickness;
				laserScaleVector.y = laserThickness;
				laserScaleVector.z = beam.localScale.z;
				beam.localScale = laserScaleVector;

				// if laser is too thin, deactivate!
				if (laserThickness <= 0)
				{
					beam.gameObject.SetActive(false);
					chargeSphere.gameObject.SetActive(false);
				}
			}
		}

		updateLights();
	}

	void FixedUpdate()
	{
		if (active)
		{
			trackPlayer();
		}
		else
		{
			// disengage laser target thing
			if (laserTarget)
			{
				if (targetScale > 0)
				{
					targetScale -= Time.fixedDeltaTime * 5;
				}
				if (targetScale < 0)
				{
					targetScale = 0;
				}
				// While shrinking at 5 per second, the marker keeps spinning at 90 degrees per
				// second.
				laserTarget.rotation = Quaternion.Euler(0, laserTarget.rotation.eulerAngles.y + Time.fixedDeltaTime * 90, 0);
				laserTarget.localScale = Vector3.one * targetScale * 0.4f;
			}
		}
	}

	public void StopAll()
	{
		Debug.Log("LASER STOP");
		EndShoot();
		beam.gameObject.SetActive(false);
		chargeSphere.gameObject.SetActive(false);

		// Lighting is restored only if StartShoot has captured it since the last stop.
		if (started)
		{
			started = false;
			RenderSettings.ambientLight = startAmbience;
			if (roomLight)
			{
				roomLight.intensity = startLightStrength;
			}
			theLight.range = 35;

			theLight.enabled = false;
			laserEndLight.enabled = false;
		}

		setChromatic(false);
	}

	/** track the players position */
	private void trackPlayer()
	{
		// if too big then shrink back
		if (fireScale > 0.5f)
		{
			fireScale -= Time.fixedDeltaTime;
		}
		if (fireScale < 0.5f)
		{
			fireScale = 0.5f;
		}

		// work out laser position
		// get direction between players and laser
		Vector3 totarget = PlayerGlobal.instance.transform.position - laserPos;
		// Each physics step adds a fixed push toward the player and then multiplies by friction,
		// so the point trails the player and can overshoot before settling.
		velocity += totarget.normalized * acceleration;
		velocity *= friction;
		laserPos += velocity;
		// y is pinned to the player's height, so the chase happens only in the horizontal plane.
		laserPos.y = PlayerGlobal.instance.transform.position.y;

		// fire laser!
		// detect when hits player!
		// work out end of laser
		float powerModifier = 1;

		// powerModifier scales only the beam's drawn thickness here. It is 0.01 while charging,
		// times a random 0.7 to 1 flicker.
		if (charge < 1)
		{
			// reduce damage when charging
			powerModifier = 0.01f;
		}

		Vector3 fireDir = transform.position - laserPos;
		// The ray starts at this object and runs toward laserPos for up to 200 units against the
		// solid layers.
		int hitCount = Physics.RaycastNonAlloc(transform.position, -fireDir.normalized, hitInfoOut, 200, (int)Globals.instance.solidLayers);
		// With no hits, minIndex stays 0 and slot 0's stored distance is used, which is 0 before
		// any hit has been recorded.
		int minIndex = 0;
		float dist = 9999f;
		float fs;
		for (int i = 0; i < hitCount; i++)
		{
			if (i < hitInfoOut.Length)
			{
				if (hitInfoOut[i].distance < dist)
				{
					minIndex = i;
					dist = hitInfoOut[i].distance;
				}
			}
		}

		// scale shouldn't be based on dist, but should be random
		fs = Random.Range(0.7f, 1f);

		powerModifier *= fs;

		laserScaleVector.x = laserThickness * powerModifier;
		laserScaleVector.y = laserThickness * powerModifier;
		laserScaleVector.z = hitInfoOut[minIndex].distance * laserScale;
		beam.localScale = laserScaleVector;
		// if charge is 100% then damage!
		if (charge >= 1)
		{
			// Damage applies only at full charge. On a hit the owner is told to stop and the stop
			// sound plays, but this method does not clear active itself.
			int overlapCount = Physics.OverlapSphereNonAlloc(laserPos, 0.5f, colliderList);
			for (int i = 0; i < overlapCount; i++)
			{
				if (colliderList[i].gameObject.CompareTag("Player"))
				{
					Damageable damageable = colliderList[i].gameObject.GetComponent<Damageable>();
					if (damageable)
					{
						damageable.ReceiveDamage(1, 5.0f, laserPos, laserPos, Damageable.DamageType.Laser, 1);
						if (master)
						{
							master.StopLaser();
						}
						else if (altMaster)
						{
							altMaster.SendMessage("StopLaser");
						}
						stopLaser();
					}
				}
			}
		}

		if (laserTarget)
		{
			if (targetScale < 1)
			{
				targetScale += Time.fixedDeltaTime;
			}
			if (targetScale > 1)
			{
				targetScale = 1;
			}
			laserTarget.position = laserPos + Vector3.up * 0.2f;
			laserTarget.rotation = Quaternion.Euler(0, laserTarget.rotation.eulerAngles.y + Time.fixedDeltaTime * 90, 0);
			laserTarget.localScale = Vector3.one * targetScale * 0.4f;
		}
	}

	public Vector3 GetTargetPosition()
	{
		return laserPos;
	}

	/** update the sphere that shows the charge level */
	private void updateSphere()
	{
		float rng = Random.Range(0.9f, 1.1f);
		// Example: charge 0.5 and fireScale 1 give a sphere size between 1.35 and 1.65 after the
		// ±10% jitter.
		vScale.x = vScale.y = vScale.z = charge * 3 * rng * fireScale;
		chargeSphere.transform.localScale = vScale;
	}

	/** update the lights */
	private void updateLights()
	{
		if (started)
		{

			// Lighting moves from the captured values toward the room targets in step with charge.
			// At full charge theLight's range is about 65, jittering between 62 and 68.
			RenderSettings.ambientLight = Color.Lerp(startAmbience, roomAmbience, charge);
			if (roomLight)
			{
				roomLight.intensity = Mathf.Lerp(startLightStrength, roomLightStrength, charge);
			}
			float rng = Random.Range(0.9f, 1.1f);

			theLight.enabled = true;
			theLight.range = 35 + charge * 30 * rng;
		}
	}

	/** activate the laser! */
	public void StartShoot()
	{
		// start sound effect
		SoundEngine.Event("RedeemerChargeLaser", gameObject);

		started = true;
		// Captured before anything changes, so StopAll can put the room back.
		startAmbience = RenderSettings.ambientLight;
		if (roomLight)
		{
			startLightStrength = roomLight.intensity;
		}
		setChromatic(true);
		charge = 0;
		active = true;
		laserPos = startLaserPos.position;
		beam.gameObject.SetActive(true);
		chargeSphere.gameObject.SetActive(true);
		laserParticles.transform.position = laserPos;
		laserParticles.transform.forward = beam.up;

		laserEndLight.transform.position = laserPos + Vector3.up * 2;
		// One call only eases the range part of the way toward 15; Update continues it each frame.
		if (laserEndLight.range < 15)
		{
			laserEndLight.range = Mathf.Lerp(laserEndLight.range, 15, Time.deltaTime * 10f);
		}

		// point laser at player
		beam.LookAt(laserPos);

		updateSphere();

		// The beam starts at zero width, and Update grows it.
		laserThickness = 0;
		laserScaleVector.x = laserThickness;
		laserScaleVector.y = laserThickness;
		laserScaleVector.z = beam.localScale.z;
		beam.localScale = laserScaleVector;
	}

	private void stopLaser()
	{
		// stop sound effect
		SoundEngine.Event("RedeemerLaserStop", gameObject);
	}

	/** deactivate the laser! */
	public void EndShoot()
	{
		// The active guard makes repeat calls do nothing, so the stop sound plays only once.
		if (active)
		{
			theLight.enabled = false;
			laserEndLight.enabled = false;
			active = false;
			laserParticles.Stop();
			stopLaser();
		}
	}

	/** laser firing! */
	private void laserFire()
	{
		SoundEngine.Event("RedeemerLaser", gameObject);

		// Clamps the overshoot from the last time step so charge-based lerps end exactly at their
		// targets.
		charge = 1;
		// kick up sparks
		laserParticles.Play();

		laserEndLight.enabled = true;

		ScreenShake.Recoil(beam.transform.forward, 25, 8);
		shakeTimer = 0.075f;
	}

	private void setChromatic(bool value)
	{
		PostprocessingControl.instance.SetChromatic(value);
	}

	private void updateChromatic(float value)
	{
		// Smoothing at rate 10 per second means sudden target changes, such as firing or stopping,
		// fade in over a few frames. The value is sent only when a PostprocessingControl instance
		// exists.
		chromaValue = Mathf.Lerp(chromaValue, value, Time.deltaTime * 10f);
		if (PostprocessingControl.instance)
		{
			PostprocessingControl.instance.SetChromaticValue(chromaValue);
		}
	}
}
