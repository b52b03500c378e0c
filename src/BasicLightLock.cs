/*
 * Swaps the mesh to unlockedMaterial when the lock opens, playing the light sound only on a live
 * unlock and not when forced open at load.
 */
using UnityEngine;

public class BasicLightLock : BaseLock
{
	public Material unlockedMaterial;

	MeshRenderer mesh;
	protected override void Start()
	{
		base.Start();
		mesh = GetComponent<MeshRenderer>();
	}
	protected override void forceOpen()
	{
		mesh.sharedMaterial = unlockedMaterial;
	}
	protected override void doUnlock()
	{
		base.doUnlock();
		mesh.sharedMaterial = unlockedMaterial;
		SoundEngine.Event("CryptDoorLight", gameObject);
	}
}
