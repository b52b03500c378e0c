/*
 * Flickering thruster flame. FixedUpdate gives the mesh a random size from 1.5 to 2 every 0.02
 * seconds, times mainScale. mainScale eases toward 1 while active and drops to 0 at 5 per second
 * when stopped. Start and Stop also toggle all child particle systems.
 */
using UnityEngine;

public class RedeemerThruster : MonoBehaviour
{
	private float freq = 0.02f;
	private float minSize = 1.5f;
	private float maxSize = 2f;
	private MeshRenderer mesh;
	private float timer;
	public ParticleSystem dustRing;
	private ParticleSystem[] particles;
	private Vector3 scale;
	private float mainScale;
	private bool active;

	// Start is called before the first frame update
	void Start()
	{
		mesh = GetComponentInChildren<MeshRenderer>();
		particles = GetComponentsInChildren<ParticleSystem>();
		// Starting stopped, with mainScale 0, keeps the flame hidden until StartThruster.
		StopThruster();
	}

	void FixedUpdate()
	{
		// timer resets to 0 after each flicker, so this branch runs every step. The mesh takes up
		// mainScale changes only at each 0.02 second flicker.
		if (timer < freq)
		{
			timer += Time.fixedDeltaTime;
			if (timer >= freq)
			{
				timer = 0;
				scale.x = scale.y = scale.z = Random.Range(minSize, maxSize);
				mesh.transform.localScale = scale * mainScale;
			}
		}

		if (active)
		{
			// Closes 10% of the remaining gap per physics step: 0, then 0.1, then 0.19.
			mainScale += (1 - mainScale) * 0.1f;
		}
		else
		{
			if (mainScale > 0)
			{
				mainScale -= Time.fixedDeltaTime * 5;
			}
			if (mainScale < 0)
			{
				mainScale = 0;
			}
		}
	}

	/** start the thruster */
	public void StartThruster()
	{
		active = true;
		for (int i = 0; i < particles.Length; i++)
		{
			particles[i].Play();
		}
	}

	/** stop the thruster */
	public void StopThruster()
	{
		active = false;
		for (int i = 0; i < particles.Length; i++)
		{
			particles[i].Stop();
		}
	}
}
