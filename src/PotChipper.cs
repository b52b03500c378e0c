/*
 * Breaks an object apart chunk by chunk. Start collects the child rigidbodies and shuffles their
 * indices once. Each Chip call then pops the next chunks in that random order, launching them away
 * from the hit point, reparenting them to the current room and removing them from the damage mesh
 * list.
 */
using UnityEngine;

public class PotChipper : MonoBehaviour
{
	Rigidbody[] bodies;
	Collider[] colliders;

	MeshRenderer[] renderers;

	int[] iList;
	int index;
	public DamageablePotCharacter dmg;

	void Start ()
	{
		bodies = GetComponentsInChildren<Rigidbody> ();
		colliders = new Collider[bodies.Length];
		iList = new int[colliders.Length];
		renderers = new MeshRenderer[colliders.Length];
		for (int i = 0; i < colliders.Length; i++) {
			colliders [i] = bodies [i].GetComponent<Collider> ();
			renderers [i] = bodies [i].GetComponent<MeshRenderer> ();
			iList [i] = i;
		}
		iList = shuffle (iList);
	}

	float chipAccumulator;

	public void Chip (Vector3 origin, float count = 1f)
	{
		// A count of zero or less is treated as a request for 50 chunks.
		if (count <= 0f) {
			count = 50f;
		}

		// Fractional counts add up, so two calls with 0.5 pop one chunk.
		chipAccumulator += count;

		while(chipAccumulator >= 1f)
		{
			chipAccumulator -= 1f;
			// Once every chunk has popped, further chips stop here.
			if (index >= iList.Length) {
				finished ();
				return;
			}

			popOffChunk (origin, iList [index]);

			index++;
		}
	}

	bool deleteChunk;

	void popOffChunk (Vector3 origin, int id)
	{
		Debug.Log ("Pop Chunk:  " + id);
		Vector3 dir = bodies [id].transform.position - origin;
		colliders [id].isTrigger = false;
		bodies [id].isKinematic = false;
		bodies [id].velocity = dir.normalized * 15f;
		Transform t = GameRoom.GetCurrentContents ();
		bodies [id].transform.SetParent (t);
       
		Dissolver dis = bodies [id].gameObject.GetComponent<Dissolver> ();
		if (dis) {
			dis.Trigger ();
		}

		// A chunk found in dmg.mesh is unregistered there and returns early, so it skips the
		// alternating delete below.
		if (dmg) {
			for(int i = 0; i < dmg.mesh.Length; i++)
			{
				if(dmg.mesh[i] == renderers[id])
				{
					dmg.ResetMaterialMesh (i);
					dmg.mesh [i] = null;
					return;

				}
			}
		}

		// Chunks that were not matched above are destroyed on every second call, and the others
		// stay in the room.
		if (deleteChunk) {
			Destroy (bodies [id].gameObject);
		}
		deleteChunk = !deleteChunk;
	}

	void finished ()
	{
		Debug.Log (" FINPOT: " + index);
	}

	/// <summary>
	/// Fisher–Yates shuffle done in place, so the returned array is the same one that was passed
	/// in.
	/// </summary>
	int[] shuffle (int[] list)
	{
		int i = list.Length;

		while (i > 0) {
			i--;
			int index = Random.Range (0, i + 1);
			int temp = list [index];
			list [index] = list [i];
			list [i] = temp;
		}

		return list;
	}
}
