/*
 * Drives the floating boss along a chain of path points, keeping it a fixed distance from the
 * player's position projected onto the current segment. FixedUpdate works out where the boss
 * should be: it projects the player, blocks backward drift, and bends the target toward sub-points
 * inside trigger volumes. Update eases the rigidbody toward that target and handles the
 * animations. LodChaseNode triggers call NextNode, and once the last node is reached the boss
 * tweens above endDropPoint. It then falls, lands and enables LodBoss.
 */
using Cinemachine;
using UnityEngine;

public class LodChase : MonoBehaviour
{
	public static LodChase instance;

	public Transform[] pathPoints;

	/// <summary>
	/// Unit vector from the next node back to the current node, so a positive offset along it
	/// points back toward where the segment started.
	/// </summary>
	private Vector3 direction;

	private float percentNodeComplete;

	private Vector3 playerPoint;

	private Vector3 playerPointOld;

	private Vector3 targetPoint;

	public float lodDistance;

	public BoxCollider[] colliders;

	public Transform[] subPoints;

	private Vector3 subLocation;

	private Quaternion subRotation;

	private bool hasSubLoc;

	private bool globalHasSubLoc;

	private Quaternion baseRot;

	private float tween = 0f;

	private AILookAtIK lookIk;

	public AnimationCurve tweenCurve;

	public AnimationCurve tweenEndCurve;

	private bool finishedChase;

	private Animator anim;

	public Transform endDropPoint;

	private Vector3 velocity;

	private LodBoss bossComponent;

	private Vector3 floatOffset;

	private float sineValue;

	private float ikValue;

	private Rigidbody body;

	private int pathNodeIndex;

	private bool end;

	private bool drop;

	private bool landed;

	private float justHitCooldown;

	private float introTween;

	private Vector3 offset;

	private bool right;

	private float fingerGunTimer;

	/// <summary>
	/// Weight the look IK eases toward: 1 normally, 0 while laughing or spinning.
	/// </summary>
	private float ikTarget = 1f;

	public float movementSpeedModifier = 1f;

	private float nodeRadius = 10f;

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	private void Start()
	{
		// direction is still zero here, so this returns the first node's position rather than a
		// real projection.
		playerPoint = getPointOnLine(PlayerGlobal.instance.transform.position);
		playerPointOld = base.transform.position;
		body = GetComponent<Rigidbody>();
		baseRot = base.transform.rotation;
		subRotation = base.transform.rotation;
		anim = GetComponent<Animator>();
		lookIk = GetComponent<AILookAtIK>();
		bossComponent = GetComponent<LodBoss>();
		if (bossComponent)
		{
			bossComponent.enabled = false;
		}
	}

	/// <summary>
	/// Once end is set or the last node is reached, direction keeps the last segment's value.
	/// </summary>
	private void updatePath()
	{
		if (!end && pathNodeIndex < pathPoints.Length - 1)
		{
			direction = pathPoints[pathNodeIndex].position - pathPoints[pathNodeIndex + 1].position;
			direction.Normalize();
		}
	}

	/// <summary>
	/// Clamps at the last index and sets end. With 4 points, the third call brings the index to 3
	/// and ends the chase.
	/// </summary>
	public void NextNode()
	{
		pathNodeIndex++;
		Debug.Log("LOD Node: " + pathNodeIndex);
		if (pathNodeIndex >= pathPoints.Length - 1)
		{
			end = true;
			pathNodeIndex = pathPoints.Length - 1;
		}
	}

	private void FixedUpdate()
	{
		instance = this;
		updatePath();
		RaycastHit hitInfo;
		// Eases offset.y toward the ground distance below (within 5 units), or back to 0 when
		// nothing is hit; Update adds it to the movement target.
		if (Physics.Raycast(base.transform.position, Vector3.down, out hitInfo, 5f, Globals.instance.solidLayers))
		{
			offset.y = Mathf.Lerp(offset.y, hitInfo.distance, Time.fixedDeltaTime);
		}
		else
		{
			offset.y = Mathf.Lerp(offset.y, 0f, Time.fixedDeltaTime);
		}
		if (finishedChase)
		{
			if (drop && !landed)
			{
				// Within 0.25 units above the drop point, the boss snaps onto it, plays land and
				// switches to the Enemy layer.
				if (base.transform.position.y <= endDropPoint.position.y + 0.25f)
				{
					base.transform.position = endDropPoint.position;
					anim.SetTrigger("land");
					base.gameObject.layer = LayerMask.NameToLayer("Enemy");
					landed = true;
				}
				else
				{
					// velocity is added once per step without time scaling, so each step lowers y
					// by 3·dt more than the last.
					velocity.y -= Time.fixedDeltaTime * 3f;
					base.transform.position += velocity;
				}
			}
			return;
		}
		// colliders and subPoints pair by index, and null or unpaired entries are skipped. If
		// several volumes contain the boss, the last one wins.
		hasSubLoc = false;
		for (int i = 0; i < colliders.Length; i++)
		{
			if (!(colliders[i] != null) || subPoints.Length <= i || !(subPoints[i] != null))
			{
				continue;
			}
			if (colliders[i].bounds.Contains(base.transform.position))
			{
				subLocation = subPoints[i].position;
				subRotation = subPoints[i].rotation;
				hasSubLoc = true;
				// globalHasSubLoc makes the spin fire once per entry and clears only when no
				// volume contains the boss.
				if (!globalHasSubLoc)
				{
					globalHasSubLoc = true;
					anim.SetTrigger("spin");
					anim.SetBool("spinlock", value: true);
					ikTarget = 0f;
				}
			}
		}
		if (!hasSubLoc)
		{
			globalHasSubLoc = false;
		}
		playerPoint = getPointOnLine(PlayerGlobal.instance.transform.position);
		bool closerToNext = false;
		// closerToNext is true when the newly projected player point is closer to the next node than last
		// step's. If not, and the point moved toward the current node, the old point is kept, so
		// the target never slides backward along the segment.
		if (pathNodeIndex < pathPoints.Length - 1)
		{
			closerToNext = Vector3.Distance(playerPoint, pathPoints[pathNodeIndex + 1].position) < Vector3.Distance(playerPointOld, pathPoints[pathNodeIndex + 1].position);
		}
		if (!closerToNext && Vector3.Distance(playerPoint, pathPoints[pathNodeIndex].position) < Vector3.Distance(playerPointOld, pathPoints[pathNodeIndex].position))
		{
			playerPoint = playerPointOld;
		}
		playerPointOld = playerPoint;
		targetPoint = playerPoint + direction * lodDistance;
		// Only y and z bend toward the sub-location; x stays on the path.
		if (tween > 0f)
		{
			targetPoint.z = Mathf.Lerp(targetPoint.z, subLocation.z, tweenCurve.Evaluate(tween));
			targetPoint.y = Mathf.Lerp(targetPoint.y, subLocation.y, tweenCurve.Evaluate(tween));
		}
		// Captures the current pose as the start of the final tween and hands control to LodBoss.
		if (end)
		{
			subLocation = base.transform.position;
			subRotation = base.transform.rotation;
			finishedChase = true;
			bossComponent.enabled = true;
			tween = 0f;
		}
	}

	private void Update()
	{
		if (PlayerGlobal.instance == null)
		{
			return;
		}
		if (fingerGunTimer > 0f)
		{
			fingerGunTimer -= Time.deltaTime;
			if (fingerGunTimer <= 0f)
			{
				anim.SetBool("shootlock", value: false);
			}
		}
		ikValue = Mathf.Lerp(ikValue, ikTarget, Time.deltaTime * 3f);
		// The laugh plays at most once per 4 seconds. When the cooldown ends, all shoot and laugh
		// flags are cleared.
		if (PlayerGlobal.instance.JustGotHit() && justHitCooldown <= 0f)
		{
			justHitCooldown = 4f;
			anim.SetBool("laugh", value: true);
			anim.SetTrigger("laughtrigger");
			ikTarget = 0f;
		}
		if (justHitCooldown > 0f)
		{
			justHitCooldown -= Time.deltaTime;
			if (justHitCooldown <= 0f)
			{
				anim.SetBool("laugh", value: false);
				anim.SetBool("shoot_prep", value: false);
				anim.SetBool("shoot_left", value: false);
				anim.SetBool("shoot_right", value: false);
				anim.SetBool("deadmeat", value: false);
				ikTarget = 1f;
			}
		}
		// Float offset moving on a unit sine/cosine cycle, scaled by 5 when moving.
		sineValue += Time.deltaTime;
		floatOffset.y = Mathf.Sin(sineValue);
		floatOffset.z = Mathf.Cos(sineValue);
		floatOffset.x = Mathf.Cos(sineValue + Mathf.PI);
		updateIk();
		if (finishedChase)
		{
			if (drop)
			{
				return;
			}
			// Takes about one second to blend from the captured pose to 5 units above
			// endDropPoint. It then starts the drop, and from then on FixedUpdate moves the boss.
			if (tween < 1f)
			{
				tween += Time.deltaTime;
			}
			base.transform.position = Vector3.Lerp(subLocation, endDropPoint.position + Vector3.up * 5f, tweenEndCurve.Evaluate(tween));
			base.transform.rotation = Quaternion.Lerp(subRotation, pathPoints[pathNodeIndex].rotation, tweenEndCurve.Evaluate(tween));
			if (tween >= 1f)
			{
				anim.SetTrigger("drop");
				drop = true;
				SoundEngine.Event("Lord_FloatingDrop", base.gameObject);
			}
			return;
		}
		// The tween toward a sub-point's rotation fills in 2 seconds while inside a volume and
		// empties at the same rate outside.
		if (hasSubLoc)
		{
			if (tween < 1f)
			{
				tween += Time.deltaTime / 2f;
			}
		}
		else if (tween > 0f)
		{
			tween -= Time.deltaTime / 2f;
		}
		base.transform.rotation = Quaternion.Lerp(baseRot, subRotation, tweenCurve.Evaluate(tween));
		float distance = Vector3.Distance(base.transform.position, targetPoint);
		if (introTween < 1f)
		{
			introTween += Time.deltaTime;
			if (introTween > 1f)
			{
				introTween = 1f;
			}
		}
		// The lerp factor grows with distance to the target, so a far target closes faster. At 20
		// units with dt 0.016, introTween 1 and modifier 1, the factor is 0.08. introTween ramps
		// this from 0 over the first second.
		body.MovePosition(Vector3.Lerp(base.transform.position, targetPoint + floatOffset * 5f + offset, Time.deltaTime * 0.25f * distance * introTween * movementSpeedModifier));
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawSphere(targetPoint, 1f);
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(playerPointOld, Vector3.one * 3f);
		Gizmos.color = Color.blue;
		Gizmos.DrawSphere(playerPoint, 2f);
	}

	/// <summary>
	/// Projects sourcePoint onto the infinite line through the current node along direction. This
	/// relies on direction being unit length.
	/// </summary>
	private Vector3 getPointOnLine(Vector3 sourcePoint)
	{
		Vector3 vector = pathPoints[pathNodeIndex].position - sourcePoint;
		return pathPoints[pathNodeIndex].position - Vector3.Dot(vector, direction) * direction;
	}

	private void updateIk()
	{
		lookIk.lookOffset.y = base.transform.position.y - PlayerGlobal.instance.transform.position.y + 5f;
	}

	public void FireFingerGun()
	{
	}

	/// <summary>
	/// Alternate calls play the shoot prep with shootlock, then deadmeat. The 2.5-second timer in
	/// Update releases shootlock.
	/// </summary>
	public void FireFingerGunPrep(int max = 0)
	{
		fingerGunTimer = 2.5f;
		if (!right)
		{
			anim.SetBool("shoot_prep", value: true);
			anim.SetBool("shootlock", value: true);
		}
		else
		{
			anim.SetTrigger("deadmeat");
		}
		right = !right;
	}

	public void Anim_EndLaugh()
	{
		ikTarget = 1f;
		anim.SetBool("laugh", value: false);
		anim.SetBool("shoot_prep", value: false);
		anim.SetBool("shoot_left", value: false);
		anim.SetBool("shoot_right", value: false);
	}

	/// <summary>
	/// Also releases the spinlock set on entering a sub-point volume.
	/// </summary>
	public void Anim_EndSpin()
	{
		ikTarget = 1f;
		anim.SetBool("laugh", value: false);
		anim.SetBool("shoot_prep", value: false);
		anim.SetBool("shoot_left", value: false);
		anim.SetBool("shoot_right", value: false);
		anim.SetBool("spinlock", value: false);
	}

	public void Anim_LandSnap()
	{
		ScreenShake.ShakeXY(5f, 15f, 12);
		SoundEngine.Event("Lord_FloatingLand", base.gameObject);
	}
}
