/*
 * Fades a platform in while its lock is locked and dissolves it away while unlocked. It drives a
 * shader dissolve amount through a property block and disables the collider while dissolving.
 * doUnlock and doLock arm a delay timer that Update counts down before the fade starts.
 */
using UnityEngine;

public class ActivationPlatform : BaseLock
{
	MeshRenderer[] meshes;
	float dissolve;
	public float fadeTime = 1.0f;
	MaterialPropertyBlock _propBlock;
	Collider col;
	public float dissappearDelay;
	public float appearDelay;
	float timer = 0.0f;

	bool localUnlocked = false;
	protected override void Start()
	{
		base.Start();
		col = GetComponent<Collider>();
		_propBlock = new MaterialPropertyBlock();
		meshes = GetComponentsInChildren<MeshRenderer>();

		for(int i=0; i < meshes.Length; i++)
		{
			// Each mesh gets a random dissolve texture offset, so the platforms do not dissolve in
			// the same pattern.
			meshes[i].material.SetTextureOffset("_DissolveTex", new Vector2(Random.Range(0.0f,1.0f), Random.Range(0.0f, 1.0f)));
		}
		// Marking localUnlocked here lets the first doLock call arm the appear delay.
		localUnlocked = true;
		updateDissolve();
	}
	protected override void doUnlock()
	{
		base.doUnlock();
		timer = dissappearDelay;
		localUnlocked = true;
	}
    protected override void doLock()
    {
		if(localUnlocked)
		{
			localUnlocked = false;
			timer = appearDelay;
		}
    }
    protected override void Update()
    {
		base.Update();

		if (IsLocked())
		{
			if(timer >= 0.0f)
			{
				timer -= Time.deltaTime;
				return;
			}
			if (dissolve > 0.0f)
			{
				col.enabled = true;
				// With fadeTime 2, dissolve moves by 0.5 per second, so a full fade takes 2
				// seconds after the delay.
				dissolve -= Time.deltaTime / fadeTime;
				if (dissolve <= 0.0f)
				{
					dissolve = 0.0f;
				}
				updateDissolve();
			}
		}
		else
		{
			if (timer >= 0.0f)
			{
				timer -= Time.deltaTime;
				return;
			}
			if (dissolve < 1.0f)
			{
				col.enabled = false;
				dissolve += Time.deltaTime / fadeTime;
				if (dissolve >= 1.0f)
				{
					dissolve = 1.0f;
				}
				updateDissolve();
			}
		}
			
	}
	void activateUnlock()
	{
		key = new BaseKey[0];
		invertLock = false;
		Unlock(false);
	}

	void updateDissolve()
	{
		for (int i = 0; i < meshes.Length; i++)
		{
			meshes[i].GetPropertyBlock(_propBlock);
			_propBlock.SetFloat("_DissolveAmount", dissolve);
			meshes[i].SetPropertyBlock(_propBlock);
		}
	}
}
