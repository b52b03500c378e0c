/*
 * Each time this key shows as unlocked, every key in otherKeys is locked.
 */
using UnityEngine;

public class HitKeyPair : HitKey {
	
	public HitKey[] otherKeys;
	
	protected override void visualUnlock()
	{
		base.visualUnlock();
		
		for(int i=0; i<otherKeys.Length; i++)
		{
			otherKeys[i].Lock();
		}
	}
}
