/*
 * Stages the boss's emergence. After delay it starts bubbles, ripples and armor, then ramps
 * particles, shake and camera focus as timer climbs from 0 to 1 over spawnTime. At the halfway
 * point it sends a music state change and starts a 5 s backup timer. The frog activates when
 * MusicTriggerFrogSpawn is called, either from outside or by that backup. Once the tracked
 * transform rises within 22 units of this object the effects stop, and the object drifts toward it
 * while the focus fades.
 */
using UnityEngine;

public class FatSpawner : MonoBehaviour
{
	public GameObject fatFrog;
	public Transform cameraTrackTransform;
	public GameObject armor;
	public ParticleSystem particles;
	public ParticleSystem burst;

	public float delay = 3;
	public float spawnTime = 4f;
	private float timer;

	ParticleSystem.EmissionModule emmission;
	CameraFocusObject camFocus;
	RippleSpawner ripples;

	public GameObject splashPrefab;
	public BigSplasher bigSplash;

	public float splashFreq;
	float splashTimer;

	void Start()
	{
		emmission = particles.emission;
		camFocus = GetComponent<CameraFocusObject>();
		ripples = GetComponent<RippleSpawner>();
		ripples.enabled = false;
		bigSplash.Play();
	}

	float backupTimer;
	bool stopped;
	bool spawnFrog;
	bool canSpawnFrog;
	bool sentSignal;

	public bool DidSendSignal()
	{
		return sentSignal;
	}

	void Update()
	{
		if(delay > 0)
		{
			delay -= Time.deltaTime;
			if(delay <= 0)
			{
				particles.Play();
				ripples.enabled = true;
				armor.SetActive(true);
				canSpawnFrog = true;
				SoundEngine.Event("FrogKingMegaBubbles", gameObject);
			}
		}
		else
		{
			// The ramp keeps running until timer has reached 1 and stop() has run.
			if(timer < 1 || !stopped)
			{
				timer += Time.deltaTime / spawnTime;
				if(timer >= 0.5f && !sentSignal) // signal to stop music
				{
					backupTimer = 5f;
					sentSignal = true;
					Debug.Log("FROG MUSIC - sent signal, backuptimer started");
					SoundEngine.SetState("SwampKingPhase", "ReadyToJump");
				}

				// Emission goes from 30 to 100 as timer goes from 0 to 1; for example, timer 0.5
				// gives 65. Shake strength goes from 2.5 to 5.
				emmission.rateOverTime = 30 + timer * 70;
				ScreenShake.Shake((0.5f + timer * 0.5f) * 5, 10);

				if(timer >= 1)
				{
					timer = 1;
				}
				// camera focus
				if(!spawnFrog)
				{
					camFocus.strength = 0.8f * timer;
				}

				if(cameraTrackTransform.position.y > transform.position.y - 22)
				{
					stop();
				}

				updateSplashes();

				if(spawnFrog)
				{
					if(bigSplash)
					{
						bigSplash.Stop();
					}
					// Pinning timer at 1 lets the ramp end as soon as stop() has run.
					timer = 1;
					fatFrog.SetActive(true);
				}
			}
			else
			{
				transform.position = Vector3.Lerp(transform.position, cameraTrackTransform.position, Time.deltaTime * 1f);
				if(camFocus.strength > 0)
				{
					camFocus.strength -= Time.deltaTime / 2;
				}
				else
				{
					camFocus.enabled = false;
				}
			}
		}

		// The frog spawns 5 s after the signal if no music callback has done so first.
		if(!spawnFrog && backupTimer > 0)
		{
			Debug.Log("FROG MUSIC backuptimer: " + backupTimer);
			backupTimer -= Time.deltaTime;
			if(backupTimer <= 0)
			{
				Debug.Log("FROG MUSIC backuptimer spawned frog");
				MusicTriggerFrogSpawn();
			}
		}
	}

	void stop()
	{
		stopped = true;
		particles.Stop();
		ripples.enabled = false;
		ScreenShake.ShakeXY(8, 60, 16);
		burst.Emit(50);
	}

	void updateSplashes()
	{
		if(splashTimer <= 0)
		{
			splashTimer = splashFreq;
		}
		splashTimer -= Time.deltaTime;
	}

	public void MusicTriggerFrogSpawn()
	{
		// canSpawnFrog is set only after delay expires and is cleared on use, so the frog is
		// triggered at most once and never before the bubbles start.
		if(canSpawnFrog)
		{
			canSpawnFrog = false;
			Debug.Log("!!!!!!!!!!!!!!!MUSIC TRIGGER");
			spawnFrog = true;
		}
	}

}
