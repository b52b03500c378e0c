/*
 * A lock that sets a second material slot to unlockedMaterial and drives its _SliceAmount from 1
 * down to 0 over one second after unlocking. forceOpen jumps straight to 0.
 */
using UnityEngine;

public class LightLock : BaseLock
{
	public Material unlockedMaterial;
	
	MeshRenderer mesh;
	Material useMaterial;
	
	float tween;
	
	protected override void Start()
	{
		base.Start();
		
		mesh = GetComponent<MeshRenderer>();
		setMaterial();
		
		if(useMaterial)
			useMaterial.SetFloat("_SliceAmount", 1f);
	}
	
	protected override void Update()
	{
		base.Update();
		
		if(tween > 0f)
		{
			tween -= Time.deltaTime;
			if(tween < 0f)
				tween = 0f;
			if(useMaterial)
				useMaterial.SetFloat("_SliceAmount", tween);
		}
	}
	
	protected override void forceOpen()
	{
		tween = 0f;
		useMaterial.SetFloat("_SliceAmount", 0f);
	}
	
	protected override void doUnlock()
	{
		base.doUnlock();
		
		tween = 1f;
		
		SoundEngine.Event("CryptDoorLight", gameObject);
	}
	
	void setMaterial()
	{
		if(mesh.materials.Length > 1)
		{
			Material[] mats = mesh.materials;
			mats[1] = unlockedMaterial;
			mesh.materials = mats;
			
			// Read back from the renderer after assignment, so later calls change the material it
			// now holds.
			useMaterial = mesh.materials[1];
		}
	}
	
}
