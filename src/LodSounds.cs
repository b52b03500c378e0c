/*
 * Pulls this emitter halfway toward mainLod each frame, so sounds played through PlaySound come
 * from near the boss.
 */
using UnityEngine;

public class LodSounds : MonoBehaviour
{
	public GameObject mainLod;

	public GameObject rollerLod;

	private void Update()
	{
		if (rollerLod != null && rollerLod.activeSelf)
		{
			base.transform.position = Vector3.Lerp(base.transform.position, mainLod.transform.position, 0.5f);
		}
		else
		{
			base.transform.position = Vector3.Lerp(base.transform.position, mainLod.transform.position, 0.5f);
		}
	}

	public void PlaySound(string soundId)
	{
		SoundEngine.Event(soundId, base.gameObject);
	}
}
