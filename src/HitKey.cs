/*
 * A hittable target backed by a BaseKey on the same object. A non-laser hit while locked and
 * hittable unlocks the key, shakes the screen, plays particles and can set a sound state. Each
 * frame Update follows the key: the mesh glows while locked and dims when unlocked, it sinks up to
 * 1.5 units along dropCurve, and any Light grows or shrinks its range.
 */
using UnityEngine;

public class HitKey : Damageable {
    public string wwiseStateChange;
    protected MeshRenderer mRenderer;
    private Light lightSource;
    private ParticleSystem[] pSystem;
    
    bool canBeHit = true;
    protected BaseKey key;
    public bool startUnlocked;
    public Color glowColor;
    float sineValue;
    public float glowStrength = 2.0f;
    public float pulseSpeed = 1.0f;
    public AnimationCurve dropCurve;
    float dropTween;
    public Material glowMaterial;

	float currentGlow = 0.0f;
	float targetGlow = 0.0f;
	float sineMulti = 0.0f;
	// Start is called before the first frame update
	protected override void Start()
    {
        base.Start();
        sparkOnHit = false;
        key = GetComponent<BaseKey>();
        mRenderer = GetComponentInChildren<MeshRenderer>();
        lightSource = GetComponent<Light>();
        pSystem = GetComponentsInChildren<ParticleSystem>();
        mRenderer.material.SetColor("_EmissionColor", Color.black);

        visualLock();

        if(startUnlocked)
        {
            key.Unlock();
        }

        if(key.IsUnlocked())
        {
            visualUnlock();
        }
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        if(key && lightSource != null)
        {
            if(key.active == false)
            {

                lightSource.enabled = true;
                // A lerp factor of Time.deltaTime * 3 closes about 5 percent of the gap per frame
                // at 60 fps.
                lightSource.range = Mathf.Lerp(lightSource.range, 10.0f, Time.deltaTime * 3);
            }
            else
            {
                lightSource.range = Mathf.Lerp(lightSource.range, 0.0f, Time.deltaTime * 3);
                // Below 0.2 the light is switched off, because the lerp toward zero never reaches
                // it exactly.
                if(lightSource.range < 0.2f)
				{
                    lightSource.enabled = false;
                }
            }
        }

        if(key.IsLocked())
        {
            visualLock();
            // dropTween changes by one per second, so the sink or rise takes about a second along
            // dropCurve.
            if(dropTween >0.0f)
            {
                dropTween -= Time.deltaTime * 1.0f;
            }
        }
        else
        {
            visualUnlock();
            if (dropTween < 1.0f)
            {
                dropTween += Time.deltaTime * 1.0f;
            }
        }

        mRenderer.transform.localPosition = Vector3.Lerp(Vector3.zero, Vector3.down * 1.5f, dropCurve.Evaluate(dropTween));

		updateShader();
        sineValue += Time.deltaTime * pulseSpeed;
    }
    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1)
    {
        // Laser damage and hits after CanBeHit(false) are ignored; a hit on an already unlocked
        // key returns false.
        if(key.active == false)
        {
            if(canBeHit == true && type != DamageType.Laser)
            {
				ScreenShake.ShakeXY(8, 8, 12, 0.0f, null);
				key.Unlock();
				SoundEngine.Event("ButtonActivate", gameObject);
				visualUnlock();
                
				for (int i = 0; i < pSystem.Length; i++)
				{
					pSystem[i].Play();
				}

                if(wwiseStateChange != "")
                {
                    SoundEngine.SetState("LevelProgress", wwiseStateChange);
                }

                return true;
            }
        }
        return false;
    }

    protected virtual void visualUnlock()
    {
		targetGlow = 0.4f;
	}

	void updateShader()
	{
		currentGlow = Mathf.Lerp(currentGlow, targetGlow, Time.deltaTime * 10.0f);
		// An extra linear decay on top of the lerp makes the glow fall faster than it rises, by up
		// to 1 more per second.
		if(targetGlow < currentGlow)
        {
            currentGlow -= Time.deltaTime; 
        }

		// The pulse fades in only while targetGlow is above 0.5. With the unlocked target of 0.4,
		// that means only while locked with glowStrength above 0.5.
		if(targetGlow > 0.5f)
		{
			sineMulti = Mathf.Lerp(sineMulti, 1.0f, Time.deltaTime);
		}
		else
		{
			sineMulti = Mathf.Lerp(sineMulti, 0.0f, Time.deltaTime);
		}

		// Emission is glowColor scaled by the current glow plus a sine pulse of amplitude up to
		// 0.25.
		mRenderer.material.SetColor("_EmissionColor", glowColor * (currentGlow + (sineMulti * Mathf.Sin(sineValue) * 0.25f)));
    }
    protected virtual void visualLock()
    {
        if(mRenderer)
        {
			targetGlow = glowStrength;
		}
    }

    public virtual void Lock()
    {
        if (key)
        {
            key.Lock();
            visualLock();
        }
    }

    public bool IsLocked()
    {
        return (key != null && key.IsLocked());
    }

    public bool IsUnlocked()
    {
        // A missing key counts as unlocked here but not as locked in IsLocked.
        return (key == null || key.IsUnlocked());
    }
    public void CanBeHit(bool cbh)
    {
        canBeHit = cbh;
    }
    public void ExternallyUnlock()
    {
        if (key)
        {
            key.Unlock();
        }
        visualUnlock();
    }
}
