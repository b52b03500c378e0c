/*
 * Carries a Pot along a throw. The pot flies in a straight line from its start toward the target,
 * lifted by an elevation curve and spinning about a random horizontal axis. ThrowAt starts the
 * flight, and Update advances it. On arrival, land pulses GrandmaPot, detaches and damages the
 * child Pot, and destroys this object, which OnDestroy reports to the owning FatFrogBoss.
 */
using UnityEngine;

public class HurlPot : MonoBehaviour {

	public AnimationCurve elevationCurve;
	public float timeInAir;
	public float maxHeight;
	public float rotationSpeed = 100f;
	Pot thePot;
	Rigidbody body;

	protected float tween;
	private bool inAir;
	protected Vector3 startPos;
	protected Vector3 endPos;

	Vector3 rotationVector;
	float angle;
	float startScale;
	float scaleTween;
	FatFrogBoss owner;
	float trackingTime = 0f;

	public void SetOwner(FatFrogBoss ownedBy){
		owner = ownedBy;
	}

	void OnDestroy(){
		if (owner) {
			owner.DestroyBomb (this);
		}
	}

	// Use this for initialization
	protected virtual void Start () {
		startPos = transform.position;
		thePot = GetComponentInChildren<Pot> ();
		body = GetComponent<Rigidbody> ();
		// The random axis lies in the XZ plane. A zero-length result falls back to Vector3.right
		// so that Normalize has a direction.
		rotationVector = new Vector3 (Random.Range (-1f, 1f), 0, Random.Range (-1f, 1f));
		if (rotationVector.magnitude <= 0f)
			rotationVector = Vector3.right;
		rotationVector.Normalize ();
		tween = Time.fixedDeltaTime;
		startScale = transform.localScale.x;
	}

	protected virtual void Update(){
		// An object spawned below unit scale grows to scale 1 over 0.5 s.
		if (startScale < 1f) {
			if (scaleTween < 1f) {
				scaleTween += Time.deltaTime / 0.5f;
				transform.localScale = Vector3.Lerp (Vector3.one * startScale, Vector3.one, scaleTween);
			}
		}
		if (inAir) {
			if (trackingTime > 0f) {
				// While tracking time remains, the target follows the player each frame, without
				// the one-unit lift that ThrowAt adds.
				trackingTime -= Time.deltaTime;
				endPos = PlayerGlobal.instance.transform.position;
			}
			tween += Time.deltaTime / timeInAir;
			if (tween >= 1f) {
				tween = 1f;
				land ();
			}
			// Example: at tween 0.5 with maxHeight 4 and a curve value of 1, the pot sits halfway
			// along the path and 4 units up. The frame that lands still writes this position
			// before destruction.
			Vector3 pos = startPos + (endPos - startPos) * (tween);
			pos.y += elevationCurve.Evaluate (tween) * maxHeight;
			angle += rotationSpeed * Time.deltaTime;
			transform.position = pos;
			transform.rotation = Quaternion.AngleAxis (angle, rotationVector);

		}
	}

	public virtual void ThrowAt(Vector3 pos){
		startPos = transform.position;
		endPos = pos + Vector3.up;
		tween = 0f;
		inAir = true;
	}


	protected virtual void land(){
		inAir = false;
		GrandmaPot.Pulse (transform.position, 15f);
		if (thePot) {
			thePot.transform.SetParent (transform.parent);
			thePot.ReceiveDamage (20f, 20f, transform.position - Vector3.up, transform.position - Vector3.up);
		}
		Destroy (gameObject);
	}

	public void SetTrackingTime(float t){
		trackingTime = t;
	}

	public void Drop(){
		land ();
	}
}
