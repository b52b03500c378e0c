/*
 * Drives a rigidbody ram that moves along its forward axis between two docked ends. HitForward and
 * HitBack give a full push, and ReturnForward and ReturnBack give a small one; each stores a
 * velocity that FixedUpdate adds on the next physics step. FixedUpdate damps and caps the speed,
 * and pins the block at staticPosition while it is docked or nearly still. A collision with a
 * solid layer triggers a raycast along the stored push direction, and a hit docks the block
 * through doSlam. Player overlap switches the hitSensors objects between the Default and Enemy
 * layers.
 */
using UnityEngine;

public class SlamBlock : MonoBehaviour {
	public float waitTime;
	private float waitTween;
	private Rigidbody body;
	private bool forward;
	private Animator anim;
	private Material mat;
	private Renderer[] renderers;
	private Color gColor;
	public Color glowColor;
	private Vector3 staticPosition;
	private float glowTweened;
	public GameObject[] hitSensors;


	public bool lastDirection;

	private bool docked;

	public float maxSpeed;
	public float accel;

	private int pCount;

	private RaycastHit[] hits = new RaycastHit[5];
	private void Start () {
		staticPosition = transform.position;
		body = GetComponent <Rigidbody>();
		anim = GetComponent <Animator>();
		renderers = GetComponentsInChildren <Renderer>();

		if (renderers.Length > 0) {
			mat = renderers[0].material;
		}
		docked = true;
		// Starts docked at the end named by lastDirection.
		setAnim(lastDirection ? "dock_forward" : "dock_backward");
	}

	public bool Slam (bool dir) {
		return true;
	}

	private void doSlam (bool dir) {
		staticPosition = transform.position;
		waitTween = 0f;
		body.velocity *= 0f;
		// Within half a second of enabling, the block is stopped but stays undocked, with no shake
		// or sound.
		if (justEnabledTimer <= 0f) {
			ScreenShake.Recoil(transform.forward, 1.5f, 6, gameObject);
			lastDirection = dir;
			setAnim(lastDirection ? "dock_forward" : "dock_backward");
			docked = true;
			SoundEngine.Event ("RamStop", gameObject);
		}


	}

	private void slamRaycastCheck (bool dir) {
		if (!body) return;
		// Casts from one unit below the body along newVelocity, the last stored push direction
		// rather than the current velocity, up to 8 units.
		int hitCount = Physics.RaycastNonAlloc(body.position - Vector3.up, newVelocity.normalized, hits, 8f, Globals.instance.solidLayers);

		Debug.Log ("Hits: " + hitCount);
		for (int i=0; i<hitCount; i+=1) {
			if (i >= hits.Length) return;
			if (hits[i].collider != null) {
				Debug.Log ("Hit: " + hits[i].collider.gameObject.name);
				doSlam(dir);
				return;
			}
		}



	}

	private float justEnabledTimer;
	private void FixedUpdate () {
		if (justEnabledTimer > 0f) {
			justEnabledTimer -= Time.fixedDeltaTime;
		}

		// The stored push is applied here rather than when it is requested, so it takes effect
		// inside the physics step.
		if (velocityStored) {
			velocityStored = false;
			body.velocity += newVelocity;
			Debug.Log ("Add vel: " + body.velocity );
		}
		body.velocity *= 0.98f;

		if (body.velocity.magnitude > maxSpeed) {
			body.velocity = body.velocity.normalized * maxSpeed;
		}

		// When docked, or slower than 0.1, the block snaps back to its last recorded position, so
		// contacts cannot drift it.
		if (body.velocity.magnitude < 0.1f || docked) {
			body.velocity = Vector3.zero;
			transform.position = staticPosition;
		} else {
			staticPosition = transform.position;
		}
		// Example: speed 0 gives 0.8 and speed 9 gives 1.8; glowTweened eases toward that value.
		float temp = 0.8f + body.velocity.magnitude / 9f;
		glowTweened = Mathf.Lerp (glowTweened, temp, Time.fixedDeltaTime * 10f);
		gColor = glowColor * glowTweened;
		mat.SetColor ("_EmissionColor", gColor);
		for (int i=0; i<renderers.Length; i+=1) {
			// Every renderer is given the first renderer's material instance, so they all share
			// one emission colour.
			renderers[i].material = mat;
		}
	}

	private void limitVelocity () {
		body.velocity *= 0.98f;
		if (body.velocity.magnitude > maxSpeed) {
			body.velocity = body.velocity.normalized * maxSpeed;
		}
	}

	private void OnTriggerEnter (Collider other) {
		if (other.CompareTag ("Player")) {
			// pCount counts overlapping player colliders, so the layer is reset only when the last
			// one leaves.
			pCount+=1;
			setHitSwitchLayer (true);
		}
	}

	private void OnTriggerExit (Collider other) {
		if (other.CompareTag ("Player")) {
			pCount-=1;
			if (pCount <= 0) {
				setHitSwitchLayer (false);
			}
		}
	}

	public void HitForward () {
		// Ignored only when already docked at the forward end; a moving block can always be hit.
		if (!docked || !lastDirection) {
			SoundEngine.Event ("RamHit", gameObject);
			docked = false;
			Debug.Log ("Vel: " + body.velocity.magnitude );
			// A hit uses 0.2 times accel, while a return uses 0.01 times accel.
			storeVelocityHit(transform.forward * accel * 0.2f);
			limitVelocity();
			setAnim("forward");
			lastDirection = true;
		}
	}

	public bool ReturnForward () {
		// Returns false when already docked forward, which stops RamReturner's glow refresh.
		// Otherwise it nudges the block forward and returns true.
		if (docked && lastDirection) {
			return false;
		}
		docked = false;
		Debug.Log ("Vel: " + body.velocity.magnitude );
		storeVelocityHit(transform.forward * accel * 0.01f);
		limitVelocity();
		lastDirection = true;
		return true;
	}

	private bool velocityStored;
	private Vector3 newVelocity;
	private void storeVelocityHit (Vector3 newVel) {
		velocityStored = true;
		newVelocity = newVel;
	}

	public void HitBack () {
		if (!docked || lastDirection) {
			SoundEngine.Event ("RamHit", gameObject);
			docked = false;
			storeVelocityHit(-transform.forward * accel * 0.2f);

			limitVelocity();
			setAnim("backward");
			lastDirection = false;
		}
	}

	public bool ReturnBack () {
		if (docked && !lastDirection) {

			return false;
		}
		docked = false;
		storeVelocityHit(-transform.forward * accel * 0.01f);
		limitVelocity();
		lastDirection = false;
		return true;
	}

	private void OnEnable () {
		justEnabledTimer = 0.5f;
	}

	private void setHitSwitchLayer (bool stoodOn) {
		for (int i=0; i<hitSensors.Length; i+=1) {
			// Stood on means the Default layer; otherwise the Enemy layer.
			hitSensors[i].layer = stoodOn ? LayerMask.NameToLayer("Default") : LayerMask.NameToLayer("Enemy");
		}
	}

	private void OnCollisionEnter (Collision collision) {
		if (matchedLayer(collision.collider)) {
			slamRaycastCheck(lastDirection);
		}
	}

	private bool matchedLayer (Collider other) {
		// Bit test of the collider's layer against the solid-layer mask.
		return (1 << other.gameObject.layer & Globals.instance.solidLayers) != 0;
	}

	private void setAnim (string a) {
		Debug.Log ("SetAnim: " + a);
		if (anim) anim.SetTrigger(a);
	}
}
