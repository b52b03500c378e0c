/*
 * Animation-event hooks that emit a random burst of particles and play the crow eating sound.
 */
using UnityEngine;

public class SoupEater : MonoBehaviour
{
	public ParticleSystem particles;
	public int minValue;
	public int maxValue;

	public void Emit()
	{
		// The integer Random.Range excludes maxValue.
		particles.Emit(Random.Range(minValue, maxValue));
	}

	void PlayEatSound()
	{
		SoundEngine.Event("Jefferson_CrowEat", gameObject);
	}
}
