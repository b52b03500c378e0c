/*
 * Animates the keyhole ending. Cracks grow from start, StartDissolve ramps glow and dissolve
 * through curves and hides the keyhole once glow saturates, LoseSoulPower fades the keyhole
 * emission from pink toward blue, and LightsOut flickers it before draining saturation. These
 * public methods are called from outside, and Update advances every tween and writes it into
 * materials each frame.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class EndCutscene : MonoBehaviour {
	
	public float glowTime;
	public AnimationCurve glowCurve;
	public float dissolveTime;
	public AnimationCurve dissolveCurve;

	public ParticleSystem[] dripParticles;
	public ParticleSystem[] dissolveParticles;

	public GameObject keyHole;

	public Color pinkKeyColor;
	public Color blueKeyColor;
	
	private Renderer keyHoleMesh;
	
	private	MaterialPropertyBlock _propBlock;
	
	private bool startedDissolve;

	private Renderer[] renderers;
	/// <summary>
	/// Starts just above zero and climbs a third per second, reaching 1 after about 3 s; it can
	/// overshoot 1 slightly.
	/// </summary>
	private float crackValue = 0.01f;
	private float glow;
	private float dissolve;
	private float saturation;

	private float keyHoleFadeTween;
	private bool flashOff;
	private float flashTween;
	private float flashFreq;
	private float flashTimer;
	private bool flashState;
	private float flashPower;
	private float targetFlashPower;
	// Use this for initialization
	void Start () {
		_propBlock = new MaterialPropertyBlock ();
		renderers = gameObject.GetComponentsInChildren<Renderer>();
		keyHoleMesh = keyHole.GetComponent<Renderer>();
	}

	public void StartDissolve()
	{
		startedDissolve = true;

		for(int i = 0; i < dripParticles.Length; i ++)
		{
			dripParticles[i].Stop();
		}
		for(int i = 0; i < dissolveParticles.Length; i ++)
		{
			dissolveParticles[i].Play();
		}
	}

	/// <summary>
	/// Writes through a shared MaterialPropertyBlock, so the per-renderer values do not create
	/// material instances.
	/// </summary>
	private void updateMaterial(float g, float d)
	{
		for(int i = 0; i < renderers.Length; i ++)
		{
			renderers[i].GetPropertyBlock(_propBlock);
			_propBlock.SetFloat("_Glow", g);
			_propBlock.SetFloat("_DissolveAmount", d);
			_propBlock.SetFloat("_CrackAmount", crackValue);
			renderers[i].SetPropertyBlock(_propBlock);
		}
	}

	/// <summary>
	/// Uses .material, which gives each renderer its own material copy. Example: saturation 0.5
	/// writes 0.25, 0.5 and 0.075, and at saturation 1 all three reach zero.
	/// </summary>
	private void endSaturation()
	{
		for(int i = 0; i < renderers.Length; i ++)
		{
			renderers[i].material.SetFloat("_Saturation", 0.5f * (1f - saturation));
			renderers[i].material.SetFloat("_FinalSaturation", 1f - saturation);
			renderers[i].material.SetFloat("_Blend", 0.15f * (1f - saturation));
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if(crackValue < 1)
		{
			crackValue += (Time.deltaTime / 3f);
		}
		
		if(startedDissolve)
		{
			if(glow < 1)
			{
				glow += Time.deltaTime / glowTime;
				// The keyhole is hidden on the frame glow passes 1, after which this branch no
				// longer runs.
				if(glow > 1)
				{
					glow = 1;
					keyHole.SetActive(false);
				}	
			}
			
			if(dissolve < 1)
			{
				dissolve += Time.deltaTime / dissolveTime;
			}
		}

		updateMaterial(glowCurve.Evaluate(glow), dissolveCurve.Evaluate(dissolve));

		if(keyHoleFadeTween > 0)
		{
			// Over 2 s the emission moves from pink * 2.5 at tween 1 toward blue, and writes stop
			// once the tween reaches zero or below.
			keyHoleFadeTween -= Time.deltaTime / 2f;
			keyHoleMesh.material.SetColor("_EmissionColor", Color.Lerp(blueKeyColor, pinkKeyColor*2.5f, keyHoleFadeTween));
		}

		if(flashOff)
		{
			flashTween += Time.deltaTime / 1.5f;
			flashTimer += Time.deltaTime;

			// flashTween reaches 1 after 1.5 s, at which point flashing stops at zero power.
			if(flashTween > 1)
			{
				flashPower = targetFlashPower = 0f;
				flashTween = 1;
			}

			else if(flashTimer >= flashFreq)
			{
				flashTimer = 0;
				// The flash interval narrows as the tween grows: 0.1–0.3 s at tween 0, 0.1–0.2 s
				// at 0.5, and about 0.1 s near 1. The target alternates between 1 and 0.25.
				flashFreq = Random.Range(0.1f, 0.1f + (1f-flashTween)*0.2f);

				if(flashState) targetFlashPower = 0.25f;
				else targetFlashPower = 1;
					
				flashState = !flashState;
			}

			// Saturation starts draining once flashTween passes 0.8, about 1.2 s in, and takes 3 s
			// more to reach 1.
			if(flashTween > 0.8f)
			{
				if(saturation < 1f)
				{
					saturation += Time.deltaTime / 3f;
				}
	
				if(saturation >= 1)
				{
					saturation = 1f;
				}
			}

			endSaturation();
			// Smooths power toward the target; at 60 fps each frame closes half the remaining gap.
			flashPower = Mathf.Lerp(flashPower, targetFlashPower, Time.deltaTime * 30);
			keyHoleMesh.material.SetColor("_EmissionColor", blueKeyColor * flashPower);
		}
	}

	public void Anim_Drop()
	{
		ScreenShake.ShakeXY(4f, 12f, 16);
	}

	public void LoseSoulPower()
	{
		keyHoleFadeTween = 1f;
		for(int i = 0; i < dripParticles.Length; i ++)
		{
			dripParticles[i].Stop();
		}
	}

	public void LightsOut()
	{
		flashOff = true;
	}
}
