/*
 * Advances a touching LodChase to its next path node, then deactivates itself so it counts only
 * once.
 */
using UnityEngine;

public class LodChaseNode : MonoBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
		LodChase component = other.GetComponent<LodChase>();
		if (component)
		{
			component.NextNode();
			base.gameObject.SetActive(value: false);
		}
	}
}
