/*
 * Ground contact for the player, enemies and bullets, checked every physics step. A ray goes down
 * from castHeight above the feet against Globals' floor layers: ground within groundDistance below
 * the feet means standing on it, and the ray also gives the distance to the ground far below. When
 * that ray misses, a sphere of radius around the feet may still rest on an edge: that counts as
 * ground, with a ledge normal pointing from the edge to the feet. The surface normal is the
 * ground's, or straight up in the air, so movement code uses it as its gravity axis.
 * The sensor keeps the last position on any ground and the last safe position (standing squarely on
 * Globals' safe floor layers) that falls return to. SetSafePos holds its position until the owner
 * next leaves the ground; OverrideSafePos pins it for a moment and is called every step while it
 * applies. Coyote time keeps it reporting ground for a while after SetCoyoteTime, and the
 * MovingPlatform underneath is handed to MovingPlatformRider.
 */
using UnityEngine;

public class GroundSensor : MonoBehaviour {
	public float castHeight = 1f;
	public float groundDistance = 0.2f;
	public float radius = 0.3f;
	public float maxDistance = 100f;

	bool onGround;
	bool safe;
	Vector3 surfaceNormal = Vector3.up;
	Vector3 ledgeNormal;
	float groundDist;
	Vector3 lastOnGroundPos;
	Vector3 lastSafePos;
	bool holdSafePos;
	float overrideTimer;
	float coyoteTimer;
	MovingPlatform platform;

	RaycastHit[] hits = new RaycastHit[16];

	void Awake() {
		lastOnGroundPos = lastSafePos = transform.position;
	}

	void FixedUpdate() {
		if(coyoteTimer > 0f) {
			coyoteTimer -= Time.fixedDeltaTime;
		}
		if(overrideTimer > 0f) {
			overrideTimer -= Time.fixedDeltaTime;
		}

		int mask = groundMask();
		Vector3 origin = transform.position + Vector3.up * castHeight;
		Collider ground = null;
		RaycastHit hit;
		bool centreHit = false;

		ledgeNormal = Vector3.zero;
		if(castDown(origin, castHeight + maxDistance, mask, out hit)) {
			groundDist = hit.distance - castHeight;
			if(groundDist <= groundDistance) {
				centreHit = true;
				ground = hit.collider;
				surfaceNormal = hit.normal;
			}
		} else {
			groundDist = maxDistance;
		}

		if(ground == null) {
			surfaceNormal = Vector3.up;
			// The sphere's lowest point travels down to groundDistance below the feet. What the sphere
			// already touches where it starts (a wall beside it) is not ground.
			RaycastHit[] edge = Physics.SphereCastAll(origin, radius, Vector3.down, castHeight - radius + groundDistance, mask);
			float nearest = float.MaxValue;
			for(int i = 0; i < edge.Length; i++) {
				if(edge[i].collider != null && !ignored(edge[i].collider) && edge[i].distance > 0f && edge[i].distance < nearest) {
					nearest = edge[i].distance;
					ground = edge[i].collider;
					ledgeNormal = transform.position - edge[i].point;
				}
			}
			ledgeNormal.y = 0f;
			ledgeNormal = ledgeNormal.normalized;
		}

		onGround = ground != null;
		if(onGround) {
			lastOnGroundPos = transform.position;
			safe = centreHit && isSafeGround(ground);
			if(safe && !holdSafePos && overrideTimer <= 0f) {
				lastSafePos = transform.position;
			}
			platform = ground.GetComponentInParent<MovingPlatform>();
		} else {
			safe = false;
			platform = null;
			holdSafePos = false;
		}
	}

	bool castDown(Vector3 origin, float distance, int mask, out RaycastHit nearestHit) {
		nearestHit = new RaycastHit();
		bool found = false;
		int count = Physics.RaycastNonAlloc(origin, Vector3.down, hits, distance, mask);
		for(int i = 0; i < count; i++) {
			if(hits[i].collider != null && !ignored(hits[i].collider) && (!found || hits[i].distance < nearestHit.distance)) {
				nearestHit = hits[i];
				found = true;
			}
		}
		return found;
	}

	// Trigger volumes and the owner's own colliders are not ground.
	bool ignored(Collider c) {
		return c.isTrigger || c.GetComponentInParent<GroundSensor>() == this;
	}

	int groundMask() {
		// Unset masks fall back to the solid layers, then to every layer.
		if(Globals.instance) {
			int mask = (int)Globals.instance.floorLayers;
			if(mask == 0) {
				mask = (int)Globals.instance.solidLayers;
			}
			if(mask != 0) {
				return mask;
			}
		}
		return ~0;
	}

	bool isSafeGround(Collider c) {
		if(Globals.instance == null || (int)Globals.instance.safeFloorLayers == 0) {
			return true;
		}
		return Globals.IsInLayerMask(c.gameObject.layer, Globals.instance.safeFloorLayers);
	}

	public bool IsOnGround() {
		return onGround || coyoteTimer > 0f;
	}

	public void SetIsOnGround(bool value) {
		onGround = value;
		if(!value) {
			coyoteTimer = 0f;
			safe = false;
			platform = null;
		}
	}

	public void SetCoyoteTime(float t) {
		coyoteTimer = t;
	}

	public Vector3 GetSurfaceNormal() {
		return surfaceNormal;
	}

	public Vector3 GetLedgeNormal() {
		return ledgeNormal;
	}

	public float GetGroundDistance() {
		return Mathf.Max(0f, groundDist);
	}

	public bool IsSafe() {
		return safe;
	}

	public Vector3 GetLastSafePos() {
		return lastSafePos;
	}

	public void SetSafePos(Vector3 p) {
		lastSafePos = p;
		holdSafePos = true;
	}

	public void OverrideSafePos(Vector3 p) {
		lastSafePos = p;
		overrideTimer = 0.1f;
	}

	public Vector3 GetLastOnGroundPosition() {
		return lastOnGroundPos;
	}

	public MovingPlatform GetCurrentMovingPlatform() {
		return platform;
	}
}
