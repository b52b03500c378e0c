/*
 * A lock whose emission color ramps along glowCurve over glowChargeTime seconds after unlocking,
 * following an optional delay. It fades linearly over two seconds when locked.
 */
using UnityEngine;

public class KeyholeLock : BaseLock
{	
	public Color glowColor;
	
	Material baseMaterial;
	MeshRenderer mesh;
	
	public float maxGlow = 2f;
	
	public float delay;
	public float glowChargeTime = 0.5f;
	public AnimationCurve glowCurve;
	
	float timer;
	float glowPower;
	
	protected override void Start()
	{
		base.Start();
		
		mesh = GetComponent<MeshRenderer>();
		// Reading mesh.material gives this renderer its own material instance, so the emission
		// change does not reach other objects sharing the material.
		baseMaterial = mesh.material;
	}
	
	protected override void doUnlock()
	{
		base.doUnlock();
		
		if(delay > 0f)
			timer = delay;
	}

	protected override void doLock()
	{
		base.doLock();
	}

	protected override void Update()
	{
		base.Update();
		
		// While the delay runs, no glow update happens at all.
		if(timer > 0f)
			timer -= Time.deltaTime;
		else
			updateGlow();
	}
	
	void updateGlow()
	{	
		if(IsUnlocked())
		{
			if(glowPower < 1f)
			{
				glowPower += Time.deltaTime / glowChargeTime;

				float power = glowCurve.Evaluate(glowPower);
				baseMaterial.SetColor("_EmissionColor", glowColor*power*maxGlow);
			}
		}
		else
		{
			if(glowPower > 0f)
			{
				glowPower -= Time.deltaTime / 2f;
				baseMaterial.SetColor("_EmissionColor", glowColor*glowPower*maxGlow);
			}
		}
		
	}

}
