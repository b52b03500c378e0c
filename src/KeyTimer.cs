/*
 * A key that follows targetKey with a lag. timer climbs from 0 to 1 over delay seconds while the
 * target is unlocked and unlocks at 1. It falls back over delay seconds otherwise and locks at 0.
 * The renderer swaps to glowMaterial on unlock and back on lock.
 */
using UnityEngine;

public class KeyTimer : BaseKey
{	
	public float delay = 1f;
	
	public Material glowMaterial;
	
	public BaseKey targetKey;
	
	float timer;
	
	MeshRenderer theRenderer;
	Material material;
	
	Material oldMat;
	
	float overrideTimer;

	protected void Start()
	{
		theRenderer = GetComponent<MeshRenderer>();
		material = theRenderer.material;
		
		oldMat = material;
	}
	
	private void FixedUpdate()
	{	
		if(targetKey.IsUnlocked() && overrideTimer <= delay)
		{
			if(timer < 1f)
			{
				timer += Time.fixedDeltaTime / delay;
				if(timer >= 1f)
					Unlock();
			}
			else if (targetKey == this)
			{
				overrideTimer += Time.fixedDeltaTime;
			}
		}
		else
		{
			if(timer > 0f)
			{
				timer -= Time.fixedDeltaTime / delay;
				if(timer <= 0f)
					Lock();
			}
		}
	}
	
	public override void Unlock()
	{
		base.Unlock();
		theRenderer.material = glowMaterial;
		overrideTimer = 0f;
	}
	
	public override void Lock()
	{
		base.Lock();
		theRenderer.material = oldMat;
		overrideTimer = 0f;
	}
}
