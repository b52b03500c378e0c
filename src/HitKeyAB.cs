/*
 * Turns a damageable object into a hit switch that toggles the BaseKey on the same object. Each
 * accepted hit unlocks a locked key or relocks an active one, with screen shake and sounds. Every
 * frame, Update reads the key state, raises or lowers topPart along dropCurve, fades the attached
 * light, and eases a pulsing _Glow value onto all child mesh renderers through one shared
 * MaterialPropertyBlock. visualLock and visualUnlock only set the glow target; updateShader moves
 * the shown glow toward it.
 */
using UnityEngine;

public class HitKeyAB : Damageable {
	
	public string wwiseStateChange = "";
	
	public float glowStrength = 2f;
	public float pulseSpeed = 1f;
	
	protected MeshRenderer[] mRenderer;
	Light lightSource;
	ParticleSystem[] pSystem;
	
	bool canBeHit = true;
	
	protected BaseKey key;
	public bool startUnlocked; //if the key should start unlocked
	
	public Color glowColor;
	float sineValue;
	
	public AnimationCurve dropCurve;
	/// <summary>
	/// This is the rise progress of topPart. It moves at 2 per second, so a full raise or drop
	/// takes about half a second. It is not clamped, so it can end one frame step past 0 or 1.
	/// </summary>
	float dropTween;
	public Transform topPart;
	Vector3 topBasePos;
	MaterialPropertyBlock _propBlock;
	
	public string wwiseHitSound;
	
	protected override void Start()
	{
		base.Start();
		
		sparkOnHit = false;
		
		key = GetComponent<BaseKey>();
		mRenderer = GetComponentsInChildren<MeshRenderer>();
		lightSource = GetComponent<Light>();
		pSystem = GetComponentsInChildren<ParticleSystem>();
	
		topBasePos = topPart.localPosition;
		_propBlock = new MaterialPropertyBlock();
		
		updateGlow(0f);
			
		visualLock();
		// Set again here because visualLock leaves the target untouched when there are no child
		// renderers.
		targetGlow = glowStrength;
		
		if(startUnlocked)
			key.Unlock();
		
		if(key.IsUnlocked())
			visualUnlock();
	}
	
	void updateGlow(float value)
	{
		for(int i=0; i<mRenderer.Length; i++)
		{
			mRenderer[i].GetPropertyBlock(_propBlock);
			_propBlock.SetFloat("_Glow", value);
			mRenderer[i].SetPropertyBlock(_propBlock);
		}

			
	}
	
	protected virtual void Update()
	{
		if(key && lightSource != null)
		{
			// The light grows toward range 10 while the key's active flag is false and shrinks
			// toward 0 otherwise. It switches off below 0.2.
			if(!key.active)
			{
				lightSource.enabled = true;
				lightSource.range = Mathf.Lerp(lightSource.range, 10f, Time.deltaTime*3f);
			}
			else
			{
				lightSource.range = Mathf.Lerp(lightSource.range, 0f, Time.deltaTime*3f);
				if(lightSource.range < 0.2f)
					lightSource.enabled = false;
			}
		}
		
		
		if(key.IsLocked())
		{
			visualLock();
			
			if(dropTween > 0f)
				dropTween -= Time.deltaTime*2f;
		}
		else
		{
			visualUnlock();

			if(dropTween < 1f)
				dropTween += Time.deltaTime*2f;
		}
		
		topPart.localPosition = Vector3.Lerp(topBasePos, topBasePos + Vector3.up * 0.75f, dropCurve.Evaluate(dropTween));
		
		updateShader();
		
		sineValue += Time.deltaTime * pulseSpeed;
		
		if(invulTimer > 0f)
			invulTimer -= Time.deltaTime;
	}
	
	public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1f){
	
		if(canBeHit && !IsInvul())
		{
			if(!key.active)		//Unlock the switch
			{
				ScreenShake.ShakeXY(8f, 8f, 12, 0f);
				SoundEngine.Event("ButtonActivate", gameObject);
				key.Unlock();
				visualUnlock();
			}
			else				//Re-Lock the switch.
			{
				ScreenShake.ShakeXY(8f, 8f, 12, 0f);
				key.Lock();
				SoundEngine.Event("ButtonActivate", gameObject);
				Lock();
			}
			if(wwiseHitSound != "")
			{
				SoundEngine.Event(wwiseHitSound, gameObject);
			}
			return true;
		}

		return false;
	}
	
	
	protected virtual void visualUnlock()
	{	
		targetGlow = 0.4f*glowStrength;
	}

	float currentGlow;
	float targetGlow;
	float sineMulti;
	
	
	void updateShader()
	{	
		// The glow eases toward the target at ten times the frame time. When falling, an extra one
		// unit per second is subtracted, so the glow drops faster than it rises.
		currentGlow = Mathf.Lerp(currentGlow, targetGlow, Time.deltaTime*10f);

		if(targetGlow < currentGlow)
			currentGlow -= Time.deltaTime;
		
		// The pulse fades in only while the target exceeds 0.5. With glowStrength 2, the locked
		// target 2 and the unlocked target 0.8 both pulse. With glowStrength 1, the unlocked
		// target 0.4 fades the pulse out.
		if(targetGlow > 0.5f)
			sineMulti = Mathf.Lerp(sineMulti, 1f, Time.deltaTime);
		else
			sineMulti = Mathf.Lerp(sineMulti, 0f, Time.deltaTime);
		
		updateGlow(currentGlow + sineMulti*Mathf.Sin(sineValue) * 0.25f);			
	}
	
	protected virtual void visualLock()
	{
		if(mRenderer.Length == 0)
			return;
			
		targetGlow = glowStrength;
	}
	
	public virtual void Lock()
	{
		if(key)
		{
			key.Lock();
			visualLock();
		}
	}
	
	/// <summary>
	/// With no key, the switch counts as unlocked and never as locked.
	/// </summary>
	public bool IsLocked()
	{
		return (key != null && key.IsLocked());
	}
	
	public bool IsUnlocked()
	{
		return (key == null || key.IsUnlocked());
	}
	
	public void CanBeHit(bool cbh)
	{
		canBeHit = cbh;
	}
	
	public void ExternallyUnlock()
	{
		if(key)
		{
			key.Unlock();
		}
		
		visualUnlock();
	}
}
