/*
 * Laser trap that, once active and online, charges for maxPrepTime seconds while growing the prep
 * sphere and a thin beam. It then fires a full-thickness beam that damages whatever Damageable the
 * forward raycast hits. Non-bursters keep firing while active; bursters fire only while burstTimer
 * from Burst is positive, then stop. While inactive or offline, the beam width shrinks and the
 * prep sphere eases to zero. Child 0 must be the beam scale transform and child 1 the prep sphere.
 */
using UnityEngine;

public class TrapLaser : Trap {
	public AnimationCurve prepCurve;
	public float maxThickness = 0.4f;
	private Light laserHitLight;
	private MeshRenderer laserMesh;
	public bool autoOn = true;

	private ParticleSystem particles;

	private Transform laserScale, prepSphere;
	private Vector3 prepScale;
	private float prepTimer;
	public float maxPrepTime = 1f;

	public bool nonBurster;

	private bool playSound;

	private Vector3 forward, tempForward;

	private Vector3 laserScaleVector;
	private Vector3 hitPoint;

	private bool laserOnline;


	private float burstTimer;
	private void Start () {
		laserScale = transform.GetChild (0);
		prepSphere = transform.GetChild (1);
		laserMesh = GetComponentInChildren <MeshRenderer>();
		laserMesh.enabled = true;
		laserOnline = false;
		particles = GetComponentInChildren <ParticleSystem>();
		laserScaleVector.x = 0;
		laserScaleVector.y = laserScaleVector.x;
		// The beam starts with zero width; z also stays zero until the first raycast.
		laserScale.localScale = laserScaleVector;
	}

	private void OnDisable () {
	}

	protected override void FixedUpdate () {
		base.FixedUpdate();
		if (isActive) {
			// Once decayLaser clears laserOnline, only StartTrap or Burst can set it online again.
			if (laserOnline) {
				if (prepTimer < 1f) {
					// While charging, the beam is 5% of maxThickness, and damage is skipped
					// because prepTimer is below 1.
					updateLaserHit (maxThickness * 0.05f);
					prepTimer += Time.fixedDeltaTime / maxPrepTime;
					// The charge-complete sounds play on the step where prepTimer crosses 1.
					if (prepTimer >= 1f) {
						SoundEngine.Event ("FortressLaserBurst", gameObject);
						if (nonBurster) {
							SoundEngine.Event ("FortressLaserLoop", gameObject);
						} else {
							SoundEngine.Event ("FortressLaserStart", gameObject);
						}
					}
					// Sphere size follows prepCurve plus jitter that grows with the charge, up to
					// half of prepTimer.
					prepScale.x = prepScale.y = prepScale.z = prepCurve.Evaluate (prepTimer) + Random.Range(0f, prepTimer * 0.5f);
				} else {
					if (burstTimer > 0f || nonBurster) {
						updateActiveLaser();
					} else {
						decayLaser();
					}
				}
				prepSphere.localScale = prepScale;
			} else {
				decayLaser();
				prepScale.x = prepScale.y = prepScale.z = Mathf.Lerp (prepScale.x, 0f, Time.fixedDeltaTime * 30f);
				prepSphere.localScale = prepScale;
			}
		} else {
			decayLaser();
			prepScale.x = prepScale.y = prepScale.z = Mathf.Lerp (prepScale.x, 0f, Time.fixedDeltaTime * 30f);
			prepSphere.localScale = prepScale;
		}
		updateParticles();
	}

	private void updateActiveLaser () {
		if (burstTimer > 0f) {
			burstTimer -= Time.fixedDeltaTime;
			// Burst length is counted down only here, after charging has finished.
			if (burstTimer <= 0f) StopTrap();
		}
		prepScale.x = prepScale.y = prepScale.z = Mathf.Lerp (prepScale.x, 0.4f, Time.fixedDeltaTime * 30f);
		if (endKey != null && endKey.IsUnlocked()) {
			StopTrap();
		}
		if (isActive) {
			updateLaserHit(maxThickness);
		}

		// A locked startKey also stops this laser, unlike the base class.
		if (startKey != null && startKey.IsLocked()) {
			StopTrap();
		}
	}

	private void updateParticles () {
		if (particles) {
			if (laserOnline && prepTimer > 1f) {
				if (!particles.isPlaying) {
					particles.Play();
				}
			} else {
				particles.Stop();
			}
			// Particles face up and back from the laser; the guard keeps the previous direction
			// when the sum is zero.
			tempForward = -transform.forward + Vector3.up;
			if (tempForward.magnitude > 0f) {
				forward = tempForward.normalized;
			}

			particles.transform.position = hitPoint;
			particles.transform.forward = forward;

		}
	}

	private void SetOnline (bool value) {
		Debug.Log ("LASER - Set Online: " + value);
		bool wasOnline = laserOnline;
		laserOnline = value;
		// Only a change from off to on plays the charge sound and restarts charging.
		if (!wasOnline && laserOnline) {
			SoundEngine.Event ("FortressLaserCharge", gameObject);
			prepTimer = 0f;
		}
	}

	private void updateLaserHit (float thickness) {
		if (!laserOnline) {
			SetOnline(true);
		}
		RaycastHit hit;

		// Beam length is the hit distance, so the beam ends at the first collider within 500
		// units; on a miss it keeps its last scale.
		if (Physics.Raycast(transform.position, transform.forward, out hit, 500f)) {
			laserScaleVector.x = laserScaleVector.y = thickness;
			laserScaleVector.z = hit.distance;
			laserScale.localScale = laserScaleVector;
			if (laserHitLight) {
				laserHitLight.transform.position = hit.point + Vector3.up * 0.5f;
			}
			hitPoint = hit.point;
			if (prepTimer >= 1f && laserOnline) {
				Damageable g = hit.collider.gameObject.GetComponent <Damageable>();
				if (g) {
					DamageablePlayer p = g.gameObject.GetComponent <DamageablePlayer>();
					// A dashing player has invulnerability removed, so the laser can still hurt
					// them.
					if (p && PlayerGlobal.instance.IsDashing()) {
						p.RemoveInvul();
					}
					g.ReceiveDamage (1f, 1f, transform.position, g.transform.position, Damageable.DamageType.Laser, 1f);
				}
			}
		
		}
	}



	private void decayLaser () {
		laserOnline = false;
		if (particles) particles.Stop();
		// Width drops 20 units per second; for example, 0.4 reaches zero in two steps of 0.02
		// seconds.
		laserScaleVector.x = laserScaleVector.x - Time.fixedDeltaTime * 20f;
		if (laserScaleVector.x <= 0f) {
			laserScaleVector.x = 0f;
		}
		laserScaleVector.y = laserScaleVector.x;
		laserScale.localScale = laserScaleVector;
	}

	public override void StartTrap () {
		// An already-active laser is not re-armed.
		if (!isActive) {
			base.StartTrap();
			if (isActive && nonBurster) {
				SetOnline (true);
			}
		}
	}

	public override void StopTrap () {
		if (isActive) {
			base .StopTrap();
			SetOnline (false);
			SoundEngine.Event ("FortressLaserStop", gameObject);
		}
	}



	public void Burst (float t, float prep= 1f) {
		burstTimer = t;
		if (burstTimer > 0f) {
			// prepTimer is reset here as well, because SetOnline resets it only on a change from
			// off to on.
			prepTimer = 0f;
			maxPrepTime = prep;
			StartTrap();
			SetOnline (true);
		}
	}

	public bool IsLaserFiring () {
		// True once charged, for as long as the trap stays active.
		return isActive && prepTimer >= 1f;
	}
}
