/*
 * Flashes an Image, and can grow a target transform, when Flash is called. Flash sets alpha to 1,
 * and Update then counts it down to 0 over flashOnTime seconds of unscaled time, so the flash also
 * plays while the game is paused. The same value drives flashCurve for both opacity and scale, and
 * OnEnable resets both.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFlash : MonoBehaviour
{
	public float flashOnTime = 0.15f;
	public float maxAlpha = 0.5f;
	public float maxScale = 2f;

	public AnimationCurve flashCurve;
	public Transform target;

	Vector3 startScale;

	Color flashColor = new Color(1, 1, 1, 0.4f);
	Image img;

	float alpha;

	bool canFlash = true;
	bool didInit;

	void Start()
	{
		if (!didInit)
		{
			didInit = true;
			if (img == null)
				img = GetComponent<Image>();
			if (target)
			{
				startScale = target.localScale;
			}
		}
	}

	public void SetCanFlash(bool value)
	{
		canFlash = value;
	}

	void Update()
	{
		if (alpha > 0)
		{
			// Example: with flashOnTime 0.15 and frames of 1/60 s, alpha drops by about 0.11 per
			// frame, so a flash lasts about nine frames.
			alpha -= Time.unscaledDeltaTime / getFlashTime();
			flashColor.a = (flashCurve.Evaluate(alpha)) * maxAlpha;
			if (img)
			{
				img.color = flashColor;
			}
			if (target)
			{
				// Scale reads the curve at 1 - alpha, so it follows the flash's elapsed time while
				// opacity follows the time left.
				target.localScale = Vector3.Lerp(startScale, startScale * maxScale, flashCurve.Evaluate(1 - alpha));
				Debug.Log("FlashScale: "+target.localScale.x);
			}
		}
	}

	float getFlashTime()
	{
		return flashOnTime;
	}

	void doFlash()
	{
		if (canFlash)
		{
			alpha = 1f;
			flashColor.a = alpha;
			img.color = flashColor;
		}
	}

	void clear()
	{
		if (img == null)
			img = GetComponent<Image>();
		img.color = Color.clear;
		// On first enable OnEnable runs before Start, so startScale is not captured yet. The
		// didInit check keeps the target from being set to a zero scale.
		if (target && didInit)
		{
			target.localScale = startScale;
			
		}
	}

	public void Flash()
	{
		doFlash();
	}

	void OnEnable()
	{
		clear();
	}
}
