/*
 * A hit switch that, once struck by non-laser damage while its BaseKey is not active, unlocks the
 * key and keeps it unlocked for resetTime seconds before relocking. ReceiveDamage unlocks, plays
 * the child particle systems and sounds, and optionally sets the LevelProgress sound state.
 * visualUnlock starts the countdown, and Update runs it, turns rotatingPart one full turn along
 * rotationCurve, and relocks at zero. Glow is eased onto child renderers through a shared
 * MaterialPropertyBlock.
 */
using UnityEngine;

public class HitKeyTimed : Damageable {
	
	public string wwiseStateChange = "";
	
	public float glowStrength = 2f;
	public float pulseSpeed = 1f;
	
	protected MeshRenderer[] mRenderer;
	Light lightSource;
	ParticleSystem[] pSystem;
	
	bool canBeHit = true;
	
	protected BaseKey key;
	public bool startUnlocked; //if the key should start unlocked
	
	public float resetTime;
	
	public Color glowColor;
	float sineValue;
	
	MaterialPropertyBlock _propBlock;
	
	public Transform rotatingPart;
	public AnimationCurve rotationCurve;
	
	protected override void Start()
	{
		base.Start();
		
		sparkOnHit = false;
		
		key = GetComponent<BaseKey>();
		mRenderer = GetComponentsInChildren<MeshRenderer>();
		lightSource = GetComponent<Light>();
		pSystem = GetComponentsInChildren<ParticleSystem>();
	
		_propBlock = new MaterialPropertyBlock();
		
		updateGlow(0f);
			
		visualLock();
		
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
		if(timer > 0f)
		{
			Debug.Log("Hitkeytime: " + timer);
			
			if(rotatingPart)
			{
				// Progress 1 - timer/resetTime runs from 0 at unlock to 1 at expiry. With
				// resetTime 4 and 1 second left it is 0.75, which a linear curve would turn into
				// 270 degrees.
				rotatingPart.localRotation = Quaternion.Euler(0f, 360f*rotationCurve.Evaluate(1f - timer/resetTime), 0f);
			}
			
			timer -= Time.deltaTime;
			if(timer <= 0)
				Lock();
		}
		
		if(key && lightSource != null)
		{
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
		}
		else
		{
			visualUnlock();
		}
		
		updateShader();
		
		sineValue += Time.deltaTime * pulseSpeed;
	}
	
	public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1f){
	
		// Only the unlock direction exists here; hits on an active key are ignored and return
		// false.
		if(!key.active && canBeHit && type != DamageType.Laser)		//Unlock the switch
		{
			SetHealth(999f);
			ScreenShake.ShakeXY(8f, 8f, 12, 0f);
			key.Unlock();
			SoundEngine.Event("ButtonActivate", gameObject);
			visualUnlock();
			for (int i = 0; i < pSystem.Length; i++)
			{
				pSystem[i].Play();
			}
			
			Debug.Log("HIT ACTIVATE");
			if(wwiseStateChange != "")
			{
				SoundEngine.SetState("LevelProgress", wwiseStateChange);
			}
			SoundEngine.Event("Timer_HitSwitchActivate", gameObject);
			return true;
		}

		return false;
	}
	
	
	protected virtual void visualUnlock()
	{	
		// An unlocked timed switch aims for zero glow, below the 0.5 pulse threshold, so it goes
		// dark and stops pulsing while the countdown runs.
		targetGlow = 0f;
		
		// Update calls this every unlocked frame. Only an idle countdown is restarted, so those
		// calls keep the remaining time.
		if(timer <= 0)
		{
			timer = resetTime;
			Debug.Log("Hitkeytime: unlock");
		}
	}
	
	float currentGlow;
	float targetGlow;
	float sineMulti;
	
	void updateShader()
	{	
		currentGlow = Mathf.Lerp(currentGlow, targetGlow, Time.deltaTime*10f);
			
		if(targetGlow < currentGlow)
			currentGlow -= Time.deltaTime;
		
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
			SoundEngine.Event("Timer_HitSwitchEnd", gameObject);
		}
	}
	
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
	
	float timer;
	
	public void ExternallyUnlock()
	{
		if(key)
		{
			key.Unlock();
		}
		
		visualUnlock();
	}
	
	/// <summary>
	/// Gives 0 just after unlocking and about 1 once the countdown has run out.
	/// </summary>
	public float GetTimePercent()
	{
		return 1f - timer/resetTime;
	}
}
