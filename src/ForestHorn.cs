/*
 * At start, removes the horn if its save key is already unlocked. Otherwise it watches the key
 * and, once it unlocks, hides the mesh and plays a brief translucent white flash.
 */
using UnityEngine;

public class ForestHorn : MonoBehaviour {
	public string keyId;
	public MeshRenderer hornMesh;

	void Start()
	{
		if (GameSave.currentSave != null)
		{
			if (GameSave.currentSave.IsKeyUnlocked(keyId))
			{
				Destroy(gameObject);
			}
		}
	}

	void FixedUpdate()
	{
		// Checking hornMesh.enabled limits the flash to one play.
		if (hornMesh && hornMesh.enabled && GameSave.currentSave != null)
		{
			if (GameSave.currentSave.IsKeyUnlocked(keyId))
			{
				hornMesh.enabled = false;
				ScreenFade.instance.SetColor(new Color(1,1,1,0.3f), false);
				ScreenFade.instance.FadeIn(0.5f, true);
			}
		}
	}
}
