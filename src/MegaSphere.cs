/*
 * Shows a sphere blast that charges and then bursts, darkening the scene while it does. Begin
 * records the ambient color and shows a jittering sphere growing toward scale 2, while charge
 * climbs to 1 over about 4 seconds. Trigger switches to the burst: the sphere grows toward
 * maxRadius and then dissolves as slice goes from 0.5 to 2. The player can be hurt once during the
 * early part of that dissolve. setCharge links charge to the main light, the ambient color,
 * chromatic strength and the sphere's own light, and ResetAll puts the scene values back.
 */
using UnityEngine;

public class MegaSphere : MonoBehaviour 
{
	public float maxRadius;
	MeshRenderer mRend;
	float scale;
	bool phase = false;
	float slice = 0;

	bool didDmg = false;
	bool flagDmg = false;

	Color ambientStartColor;
	public Color ambientEndColor;
	public Light mainLight;

	Light sphereLight;
	float lightScale = 0;

	public AnimationCurve dissapationCurve;

	bool isCharging = false;

	Damageable dmg;

	void Start()
	{
		gameObject.SetActive(false);
		sphereLight = GetComponentInChildren<Light>(true);
		sphereLight.enabled = false;
	}

	public void Begin()
	{
		SoundEngine.Event("Lord_OrbBlastStart", gameObject);
		// Kept so setCharge can blend away from it and ResetAll can restore it.
		ambientStartColor = RenderSettings.ambientLight;
		isCharging = true;
		flagDmg = false;
		didDmg = false;
		scale = 0;
		transform.localScale = Vector3.zero;
		mRend = GetComponentInChildren<MeshRenderer>(true);
		slice = 0;
		mRend.material.SetFloat("_SliceAmount", slice);
		gameObject.SetActive(true);
		phase = false;
		sphereLight.enabled = true;
		sphereLight.range = 0;
		lightScale = 0;
	}

	public void Trigger()
	{
		phase = true;
		slice = 0.5f;
		mRend.material.SetFloat("_SliceAmount", slice);
		// Starting at 1.5 and falling by 2 per second, charge stays clamped at full for the first
		// 0.25 s of its decay.
		charge = 1.5f;
		setCharge(1);
		ScreenShake.Shake(16f, 40);
	}

	void Update()
	{
		sphereLight.range = lightScale;
		if (!phase)
		{
			scale = Mathf.Lerp(scale, 2, Time.deltaTime * 1.5f);
			transform.localScale = Vector3.one * scale * Random.Range(.8f, 1.2f);
			if (isCharging)
			{
				if (charge < 1)
				{
					// Charge gains 0.25 per second; screen shake grows from 1 to 4 as it fills.
					charge += (Time.deltaTime / 4f);
				}
				setCharge(charge);
				lightScale += Time.deltaTime * 30;

				ScreenShake.Shake(1 + 3 * charge, 5);
			}
		}
		else
		{
			sphereLight.range = slice * 40;
			// Growth is fast until 85% of maxRadius, then slower, and the dissolve starts only
			// after that point.
			if (scale < maxRadius * .85f)
			{
				scale = Mathf.Lerp(scale, maxRadius, Time.deltaTime * 20f);
			}
			else
			{
				
				scale = Mathf.Lerp(scale, maxRadius, Time.deltaTime * 5);

				//don't start until about here

				if (slice < 2)
				{
					slice += Time.deltaTime * 1.25f;
				}

				if (slice > 2)
				{
					gameObject.SetActive(false);
				}
				mRend.material.SetFloat("_SliceAmount", slice);

				// Damage is allowed only while slice is below 1.1 and no hit has landed yet. From
				// 0.5 at 1.25 per second, that is about 0.48 s.
				if (!didDmg && slice < 1.1f)
				{
					flagDmg = true;
				}
				else
				{
					flagDmg = false;
				}
			}

			// The curve is sampled from 0.25 up to 1 as slice goes from 0.5 to 2.
			transform.localScale = Vector3.one * scale * dissapationCurve.Evaluate(slice/2);

			if (charge > 0 && slice > 1)
			{
				charge -= Time.deltaTime * 2f;
				setCharge(charge);
			}

			lightScale += Time.deltaTime * 50;
		}
	}

	void OnTriggerStay(Collider other)
	{
		if (other.CompareTag("Player") && flagDmg)
		{
			dmg = other.GetComponent<DamageablePlayer>();
			if (dmg != null)
			{
				if (dmg.ReceiveDamage(1, 1, transform.position, dmg.transform.position, Damageable.DamageType.Standard, 1))
				{
					// A successful hit closes the damage window for the rest of this blast.
					didDmg = true;
				}
			}
		}
	}

	bool hasPlayer = false;

	float charge = 0;

	void setCharge(float c)
	{
		// Charge is clamped to 0–1: the main light gets 1 − c, the sphere light c × 5, and the
		// sphere light is switched off at zero.
		if (c > 1)
			c = 1;
		if (c < 0)
			c = 0;
		if (mainLight)
		{
			mainLight.intensity = 1 - c;
		}
		RenderSettings.ambientLight = Color.Lerp(ambientStartColor, ambientEndColor, c);
		updateChromatic(c);
		sphereLight.intensity = c * 5;
		if (c <= 0)
		{
			sphereLight.enabled = false;
		}
	}

	void updateChromatic(float value)
	{
		// The value sent to post-processing never goes below 0.03.
		if (value <= .03f)
			value = .03f;
		PostprocessingControl.instance.SetChromaticValue(value);
		if (value <= .01f)
		{
			setChromatic(false);
		}
		else
		{
			setChromatic(true);
		}
	}

	void setChromatic(bool value)
	{
	}

	public void ResetAll()
	{
		setChromatic(false);
		PostprocessingControl.instance.SetChromaticValue(0);
		RenderSettings.ambientLight = ambientStartColor;
		mainLight.intensity = 1;
	}
}
