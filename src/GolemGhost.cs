/*
 * Runs a ghost that the player can push around and that must be pushed into a destination trigger.
 * Until Collect hands it a destination, FixedUpdate waits to see the player with a clear line,
 * then pulls toward the player, applies friction and faces the player. Once it has a destination
 * it runs two animation phases: a curve-driven move to the destination's anim target, then a
 * fade-out move to its end target, which unlocks the saved key, notifies the destination,
 * autosaves and destroys the ghost. Hits only knock it, because health is reset after each one.
 */
using UnityEngine;
using InControl;

public class GolemGhost : DamageableCharacter {

	public float knockStrength;
	/// <summary>
	/// Velocity multiplier per fixed step: 0.9 keeps 90% of the speed each step. Collect sets it to
	/// 1.
	/// </summary>
	public float friction;
	public float playerInteractRadius;

	Vector3 pDiff;
	Vector3 velocity;

	BaseKey key;

	GolemGhostDestination destination;
	Vector3 spawnPosition;
	Vector3 startPosition;
	Quaternion startRotation;

	bool hasSeenOnce = false;

	public GameObject respawnPoof;
	float respawnTimer;

	protected override void Start() {
		base.Start();

		spawnPosition = transform.position;
		key = GetComponent<BaseKey>();
		// A key already unlocked by an earlier collection removes the ghost.
		if (key.IsUnlocked()) {
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Builds up only while the player is out of chase range and is zeroed whenever the player is
	/// within the radius; 10 s away returns the ghost to its spawn point.
	/// </summary>
	void checkShouldRespawn() {
		respawnTimer += Time.deltaTime;
		if (respawnTimer >= 10) {
			respawn();
		}
	}

	void respawn() {
		if (respawnPoof) {
			Instantiate(respawnPoof, transform.position, Quaternion.identity);
		}
		transform.position = spawnPosition;
		// After respawning, the ghost must see the player again before it moves.
		hasSeenOnce = false;
		if (respawnPoof) {
			Instantiate(respawnPoof, transform.position, Quaternion.identity);
		}
	}

	public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1) {
		bool result = base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce);

		// Health goes back to 99 after each hit, and the knock direction comes from the player's
		// last input, not from the hit position.
		SetHealth(99);
		knock(PlayerGlobal.instance.GetLastInput());
		// The pull restarts from zero, so a knock is not cancelled at once.
		chaseInfluence = 0;
		SoundEngine.Event("GraveyardGhostHit", gameObject);
		return result;
	}

	void knock(Vector3 v) {
		velocity = v.normalized * knockStrength;
	}
    
    protected override void FixedUpdate () {
		base.FixedUpdate();

		if (destination == null) {
			pDiff = PlayerGlobal.instance.transform.position - transform.position;
			if (!hasSeenOnce) {
				// Line of sight runs from 1 unit above the ghost to the player and is blocked by
				// solidLayers.
				if (pDiff.magnitude < playerInteractRadius && !Physics.Linecast(transform.position + Vector3.up, PlayerGlobal.instance.transform.position, Globals.instance.solidLayers)) {
					hasSeenOnce = true;
				}
			} else {
				if (pDiff.magnitude < playerInteractRadius) {
					respawnTimer = 0;
				}

				// The pull works only between 3 units and the radius; closer than that the ghost
				// drifts under friction alone.
				if (pDiff.magnitude < playerInteractRadius && pDiff.magnitude > 3) {
					chasePlayer();
				} else {
					idleWander();
					checkShouldRespawn();
				}

				// velocity is kept here and overwrites the rigidbody's velocity every step.
				velocity *= friction;
				rigidBody.velocity = velocity;

				lookAtPlayer();
			}
		} else {
			if (final) {
				updateCollectionFinal();
			} else {
				updateCollection();
			}
		}
		
	}

	void lookAtPlayer() {
		Vector3 diff = PlayerGlobal.instance.transform.position - transform.position;
		diff.Normalize();
		transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, Mathf.Atan2(diff.x, diff.z) * Mathf.Rad2Deg, 0), 0.05f);
	}

	void idleWander() {
	}

	float chaseInfluence = 0;
	Vector3 reflect;
	public float playerChasePower = 1;
	void chasePlayer() {
		respawnTimer = 0;
		if (chaseInfluence < 1) {
			// The pull reaches full influence in 2 s.
			chaseInfluence += Time.deltaTime / 2;
		}

		if (chaseInfluence > 1) {
			chaseInfluence = 1;
		}
		
		// With power 10, full influence and dt 0.02, 0.2 is added to the speed per step.
		velocity += pDiff.normalized * chaseInfluence * playerChasePower * Time.fixedDeltaTime;
	}

	void OnCollisionEnter(Collision collision) {
		reflect = velocity;
		reflect.y = 0;
		float mag = reflect.magnitude;
		Debug.Log("Collide");
	}

	public AnimationCurve collectCurve;
	float collectTween;
	float collectIntroTween;
	bool final = false;
	float finalTween;
	public AnimationCurve finalCurve;

	public Renderer alphaMesh;

	/// <summary>
	/// Only the first destination is taken, and friction 1 stops the velocity damping.
	/// </summary>
	public void Collect(GolemGhostDestination d) {
		if (destination == null) {
			SoundEngine.Event("GraveyardGhostEnterTrigger", gameObject);
			destination = d;
			startPosition = transform.position;
			startRotation = transform.rotation;
			friction = 1;
		}
	}

	void updateCollection() {
		rigidBody.velocity *= friction;
		// The path runs over 4 s, while the intro blend from the current pose to the path takes 1
		// s, so the ghost does not jump; at 1 s the rigidbody velocity is zeroed.
		collectTween += Time.deltaTime / 4;
		collectIntroTween += Time.deltaTime;
		if (collectIntroTween >= 1) {
			collectIntroTween = 1;
			rigidBody.velocity *= 0;
		}

		Vector3 targetPosition = Vector3.Lerp(startPosition, destination.GetTargetPosition(), collectCurve.Evaluate(collectTween));
		Quaternion targetRotation = Quaternion.Lerp(startRotation, destination.GetTargetRotation(), collectCurve.Evaluate(collectTween));
		transform.position = Vector3.Lerp(transform.position, targetPosition, collectIntroTween);
		transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, collectIntroTween);

		// Setting final switches FixedUpdate to updateCollectionFinal.
		if (collectTween >= 1 && !final) {
			SoundEngine.Event("GraveyardGhostFinalMovement", gameObject);
			final = true;
		}
	}

	void updateCollectionFinal() {

		if (finalTween < 1) {
			finalTween += Time.deltaTime / 2;
			transform.position = Vector3.Lerp(destination.GetTargetPosition(), destination.GetFinalPosition(), finalCurve.Evaluate(finalTween));

			// Alpha is 1−1.5t clamped to 0..1: at t 0.4 it is 0.4, and from t ≈ 0.667 the renderer
			// is off.
			float a = Mathf.Clamp((100 - finalTween * 150) / 100f, 0, 100 / 100f);
			if (a <= 0) {
				alphaMesh.enabled = false;
			} else {
				alphaMesh.material.SetFloat("_Alpha", a);
			}

			// Runs once, when the 2 s final move ends.
			if (finalTween >= 1) {
				key.Unlock();
				destination.FullyCollected();
				GameSave.GetSaveData().AutoSave();
				Destroy(gameObject);
			}
		}
	}
}
