/*
 * Runs a door that dissolves into view near the player only at night and opens when triggered. A
 * glowing frame pulses on a sine wave. OnTriggerStay and FixedUpdate keep a presence counter, and
 * Update fades alpha in or out from it. Opening progress is multiplied by alpha, so the door
 * dissolve, the shadow shrink and the full glow only finish while the door is fully shown. The
 * frame and the door share one MaterialPropertyBlock, which each renderer reads into before
 * writing.
 */
using UnityEngine;

public class MoonDoor : ButtonTarget
{
	public MeshRenderer mRend;
	public MeshRenderer mDoor;
	MaterialPropertyBlock _props;

	public float glowPulseSpeed;
	public float glowMax;
	public float sinePower;
	public float maxSpawnTime;
	public AnimationCurve tweenInCurve;
	public Transform shadows;
	public GameObject wall;
	public Light theLight;

	/// <summary>
	/// Appearance of the frame and door, from 0 (hidden) to 1 (shown).
	/// </summary>
	float alpha;
	float sineValue;
	float useSine;
	/// <summary>
	/// Opening progress from 0 to 1. It rises over 1.5 seconds once triggered.
	/// </summary>
	float doorOpen;
	Vector3 shadowScale;
	Vector3 shadowScale2;
	public Color flashColor;
	float glowOn;
	public ButtonPromptArea prompt;
	bool didFlash;
	// Start is called before the first frame update
	protected new void Start()
	{
		if (theLight)
		{
			theLight.enabled = false;
		}
		_props = new MaterialPropertyBlock();
		shadowScale = shadows.localScale;
		shadowScale2 = shadowScale;
	}
	/// <summary>
	/// Starts at -0.4 and rises 1 per second, so the light switches on and the wall hides about 0.4
	/// seconds after the trigger.
	/// </summary>
	float doorOpenScale = -0.4f;
	int enterCount = 0;
	bool nightMode = true;

	protected new void Update()
	{
		nightCheck();
		if (!nightMode)
		{
			// Outside night this runs every frame, so the door stays hidden.
			alpha = 0;
		}

		if (IsTriggered())
		{
			if (doorOpen < 1)
			{
				doorOpen += Time.deltaTime / 1.5f;
				// The flash fires once, about 1.35 seconds into opening. didFlash is never reset.
				if (doorOpen >= 0.9f && !didFlash)
				{
					didFlash = true;
					ScreenFade.instance.SetColor(flashColor, false);
					ScreenFade.instance.FadeIn(1.5f, true, null);
				}
			}
			if (doorOpenScale < 1)
			{
				doorOpenScale += Time.deltaTime / 1.0f;
			}
			if (doorOpenScale > 0)
			{
				if (theLight && !theLight.enabled)
				{
					theLight.enabled = true;
					theLight.gameObject.SetActive(true);
					if (wall)
					{
						wall.SetActive(false);
					}
				}
				// The shadow's y scale shrinks from its recorded size by the curve. With alpha at
				// 0 the curve is evaluated at 0, whatever the opening progress.
				shadowScale2.y = shadowScale.y * (1 - tweenInCurve.Evaluate(doorOpenScale * alpha));
				shadows.localScale = shadowScale2;
			}
		}

		if (enterCount > 0)
		{
			if (alpha < 1 && nightMode)
			{
				// Fades in over maxSpawnTime seconds and out over 80% of that. For example, with
				// maxSpawnTime 2 it takes 2 seconds in and 1.6 seconds out.
				alpha += Time.deltaTime / maxSpawnTime;
			}

		}
		else
		{
			if (alpha > 0)
			{
				alpha -= Time.deltaTime / (maxSpawnTime * 0.8f);
			}
		}

		sineValue += Time.deltaTime * glowPulseSpeed;
		mRend.GetPropertyBlock(_props);
		_props.SetFloat("_DissolveAmount", 1 - tweenInCurve.Evaluate(alpha));
		// Maps the sine to 0..1. The next line squeezes it into 1 - sinePower..1. For example,
		// sinePower 0.3 gives a pulse between 0.7 and 1.
		useSine = (Mathf.Sin(sineValue) + 1f) * 0.5f;
		useSine = 1 - sinePower + useSine * sinePower;
		_props.SetFloat("_MainGlow", glowMax * useSine);
		mRend.SetPropertyBlock(_props);

		updateDoor();
	}

	/// <summary>
	/// Shows or hides the button prompt only when the night state changes, not every frame.
	/// </summary>
	void nightCheck()
	{
		if (LightNight.nightTime)
		{
			if (!nightMode)
			{
				nightMode = true;
				if (prompt)
				{
					prompt.gameObject.SetActive(true);
				}
			}
		}
		else
		{
			if (nightMode)
			{
				nightMode = false;
				if (prompt)
				{
					prompt.gameObject.SetActive(false);
				}
			}
		}
	}

	public override void Trigger()
	{
		base.Trigger();
		SoundEngine.Event("MoonDoorOpen", gameObject);
	}

	/// <summary>
	/// Each stay callback raises the counter up to 2, and each FixedUpdate lowers it by 1. The
	/// counter therefore drops to zero a step or two after the stay callbacks stop, and that is the
	/// player's leaving.
	/// </summary>
	private void OnTriggerStay(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			if (enterCount == 0)
			{
				if (LightNight.nightTime)
				{
					SoundEngine.Event("MoonDoorAppear", gameObject);
				}
			}
			enterCount++;
			if (enterCount > 2)
			{
				enterCount = 2;
			}
		}
	}
	private void FixedUpdate()
	{
		if (enterCount > 0)
		{
			enterCount--;
			if (enterCount <= 0)
			{
				if (LightNight.nightTime)
				{
					SoundEngine.Event("MoonDoorDisappear", gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Sets the door's dissolve from doorOpen * alpha. Once that product reaches 1, a 0..1 glow
	/// factor ramps up over 0.1 seconds; otherwise it ramps down just as fast.
	/// </summary>
	void updateDoor()
	{
		mDoor.GetPropertyBlock(_props);
		_props.SetFloat("_DissolveAmount", 1 - tweenInCurve.Evaluate(doorOpen * alpha));
		useSine = (Mathf.Sin(sineValue) + 1f) * 0.5f;
		useSine = 1 - sinePower + useSine * sinePower;

		if (doorOpen * alpha >= 1)
		{
			if (glowOn < 1)
			{
				glowOn += Time.deltaTime / 0.1f;
			}
			if (glowOn > 1)
			{
				glowOn = 1;
			}
		}
		else
		{
			if (glowOn > 0)
			{
				glowOn -= Time.deltaTime / 0.1f;
			}
			if (glowOn < 0)
			{
				glowOn = 0;
			}
		}
		mDoor.material.SetFloat("_Glow", Mathf.Lerp(0.4f, 1, glowOn));

		// Equals glowMax * glowOn * (1 + pulse), so the door has no _MainGlow until glowOn rises.
		_props.SetFloat("_MainGlow", (glowMax * glowOn) + (glowMax * useSine * glowOn));
		mDoor.SetPropertyBlock(_props);
	}
}
