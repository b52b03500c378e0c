/*
 * Builds a physics chain over this transform's hierarchy. Every transform gets a sphere collider,
 * a rigidbody and a fixed joint to its parent's body, and the root links to rootBody. Generate
 * removes the old chain first, while RemoveOld only removes it.
 */
using UnityEngine;

public class Tentacle : MonoBehaviour
{
	public Rigidbody rootBody;
	public float radius = 0.5f;

	public void Generate()
	{
		destroyTentacle(transform);
		addTentacle(transform, radius, rootBody);
	}

	public void RemoveOld()
	{
		destroyTentacle(transform);
	}

	static void addTentacle(Transform t, float radius, Rigidbody prevBody = null)
	{
		var col = t.gameObject.AddComponent<SphereCollider>();
		col.radius = radius;
		Rigidbody body = t.gameObject.AddComponent<Rigidbody>();
		FixedJoint fj = t.gameObject.AddComponent<FixedJoint>();
		fj.connectedBody = prevBody;
		foreach (Transform child in t)
		{
			addTentacle(child, radius, body);
		}
	}

	static void destroyTentacle(Transform t)
	{
		FixedJoint fj = t.gameObject.GetComponent<FixedJoint>();
		if(fj)
		{
			// The components are destroyed immediately, so Generate can add fresh ones right away.
			// The joint needs a Rigidbody, so it goes first.
			DestroyImmediate(fj);
		}

		SphereCollider col = t.gameObject.GetComponent<SphereCollider>();
		if(col)
		{
			DestroyImmediate(col);
		}

		Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
		if(body)
		{
			DestroyImmediate(body);
		}

		foreach(Transform child in t)
		{
			destroyTentacle(child);
		}
	}
}
