/*
 * Links child KeyTimers in hierarchy order, each following the one before it, then disables
 * itself.
 */
using UnityEngine;

public class KeyLightChain : MonoBehaviour
{
	private void Start()
	{
		KeyTimer[] chain = GetComponentsInChildren<KeyTimer>();
		
		for(int i=1; i<chain.Length; i++)
		{
			chain[i].targetKey = chain[i-1];
		}
		
		enabled = false;
	}
}
