/*
 * A bush that starts at zero scale, waits delay seconds, then grows along growTween over
 * maxGrowTime to 1.8 times size. Only then does it hand over to the base Bush Update. DestroySelf
 * explodes it and starts a two-second timer, during which nothing else updates, then destroys the
 * object. PlaySound queues one sound event, fired on the first frame after the delay ends.
 */
using UnityEngine;

public class GrowBush : Bush
{
	public float delay;
	public float maxGrowTime = 1;
	public AnimationCurve growTween;
	private float deathTimer;
	private float growTimer;
	private CapsuleCollider capsuleCollider;
	
	protected override void Start()
	{
		base.Start();
		transform.localScale = Vector3.zero;
		capsuleCollider = GetComponentInChildren<CapsuleCollider>();
	}

	protected override void Update()
	{
		// A running death timer overrides growing and base behaviour.
		if (deathTimer > 0)
		{
			deathTimer -= Time.deltaTime;
			if (deathTimer <= 0)
			{
				Destroy(gameObject);
			}
		}
		else
		{
			if (delay <= 0)
			{
				if (shouldPlaySound)
				{
					shouldPlaySound = false;
					SoundEngine.Event(soundId, flowerBoss);
				}
				if (growTimer < 1)
				{
					// growTimer runs 0 to 1; with maxGrowTime 1, half a second reaches 0.5.
					growTimer += Time.deltaTime/maxGrowTime;
					if (growTimer > 1)
					{
						growTimer = 1;
					}

					float val = growTween.Evaluate(growTimer);
					transform.localScale = new Vector3(val, val, val)*1.8f;
				}
				else
				{
					// Base behaviour starts only once fully grown.
					base.Update();
				}
			}
			else
			{
				delay -= Time.deltaTime;
			}
		}
	}
	
	public void DestroySelf()
	{
		explode();
		deathTimer = 2;
	}
	public override void Cut()
	{
		base.Cut();
		// A cut bush also stops blocking via its capsule.
		capsuleCollider.enabled = false;
	}

	private void explode()
	{
		// Zero health and a disabled collider make the exploded bush inert until removal.
		currentHealth = 0;
		plantBase.enabled = true;
		plantTop.gameObject.SetActive(false);
		particles.gameObject.SetActive(true);
		particles.transform.localRotation = plantTop.transform.localRotation;
		particles.Play();
		plantTop.enabled = plantBase.enabled = false;
		capsuleCollider.enabled = false;
	}

	private string soundId;
	private bool shouldPlaySound;
	private GameObject flowerBoss;
	public void PlaySound(string id, GameObject sourceObj)
	{
		soundId = id;
		flowerBoss = sourceObj;
		shouldPlaySound = true;
	}
}
