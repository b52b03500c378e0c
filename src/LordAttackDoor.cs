/*
 * Grows in along the scale curves over timeToAppear, optionally turning and following the player
 * meanwhile. It then extends an arm that can hit the player once and fires a bullet or laser after
 * shootDelay. When closeTimer runs out, it shrinks and destroys itself.
 */
using UnityEngine;

public class LordAttackDoor : MonoBehaviour
{
	public AnimationCurve xScale;

	public AnimationCurve yScale;

	public float timeToAppear;

	public Transform arm;

	public GameObject bulletPrefab;

	public float shootDelay;

	public float playerTrackTime;

	public float playerPosTrackTime;

	public float armAppearTime = 0.2f;

	private WeaponHitbox hitbox;

	private float scaleTween;

	private Vector3 scale;

	private Vector3 armScale;

	public float rotSpeed = 5f;

	/// <summary>
	/// Starts at -3, so after full appearance the arm stays hidden for 3 × armAppearTime (0.6 s at
	/// 0.2), then extends over armAppearTime.
	/// </summary>
	private float armTween = -3f;

	public float closeTimer = 3f;

	private bool closing;

	private LaserGeneric laserBeam;

	private Vector3 pDiff;

	private void Start()
	{
		laserBeam = GetComponentInChildren<LaserGeneric>();
		// Offset from the player at spawn, reapplied while following the player's position.
		pDiff = base.transform.position - PlayerGlobal.instance.transform.position;
		hitbox = GetComponentInChildren<WeaponHitbox>();
	}

	private void Update()
	{
		if (closeTimer > 0f)
		{
			closeTimer -= Time.deltaTime;
		}
		else
		{
			closing = true;
		}
		if (closing)
		{
			if (scaleTween > 0f)
			{
				// Closing shrinks y and z linearly at the opening rate, ignoring the curves.
				scaleTween -= Time.deltaTime / timeToAppear;
				scale.z = scaleTween;
				scale.y = scaleTween;
				scale.x = 1f;
				base.transform.localScale = scale;
			}
			else
			{
				Object.Destroy(base.gameObject);
			}
		}
		else if (scaleTween < 1f)
		{
			scaleTween += Time.deltaTime / timeToAppear;
			scale.z = xScale.Evaluate(scaleTween);
			scale.y = yScale.Evaluate(scaleTween);
			scale.x = 1f;
			base.transform.localScale = scale;
		}
		else
		{
			if (!(arm != null))
			{
				return;
			}
			if (armTween < 1f)
			{
				armTween += Time.deltaTime / armAppearTime;
			}
			if (armTween > 1f)
			{
				armTween = 1f;
			}
			if (armTween > 0f)
			{
				armScale.y = (armScale.z = 1f);
				armScale.x = armTween;
				arm.localScale = armScale;
				// Clearing hitbox after a hit limits the arm to one hit.
				if (hitbox && hitbox.CheckHitPlayer() > 0)
				{
					hitbox = null;
				}
			}
		}
	}

	private void FixedUpdate()
	{
		if (playerTrackTime > 0f)
		{
			playerTrackTime -= Time.fixedDeltaTime;
			trackPlayer();
		}
		// Position follow runs only while the arm is still hidden.
		if (playerPosTrackTime > 0f && armTween <= 0f)
		{
			playerPosTrackTime -= Time.fixedDeltaTime;
			base.transform.position = Vector3.Lerp(base.transform.position, PlayerGlobal.instance.transform.position + pDiff, Time.fixedDeltaTime * 10f);
		}
		if (!(scaleTween >= 1f) || !(shootDelay > 0f))
		{
			return;
		}
		// Fires once when the delay crosses zero. A bullet takes precedence over the laser.
		shootDelay -= Time.deltaTime;
		if (shootDelay <= 0f)
		{
			if (bulletPrefab != null)
			{
				Object.Instantiate(bulletPrefab, base.transform.position - Vector3.up * 2f + Vector3.right * 2f, Quaternion.identity).GetComponent<Bullet>().Shoot(-base.transform.right);
			}
			else if (laserBeam != null)
			{
				laserBeam.StartLaser();
			}
		}
	}

	private void trackPlayer()
	{
		Vector3 toPlayer = PlayerGlobal.instance.transform.position - base.transform.position;
		toPlayer.Normalize();
		// Yaw toward the player plus 90 degrees turns the local -right axis, the bullet direction,
		// onto the player. The turn rate shrinks as playerTrackTime runs out.
		float angle = Mathf.Atan2(toPlayer.x, toPlayer.z) * Mathf.Rad2Deg;
		base.transform.rotation = Quaternion.Euler(0f, Mathf.LerpAngle(base.transform.rotation.eulerAngles.y, angle + 90f, Time.fixedDeltaTime * rotSpeed * playerTrackTime), 0f);
	}
}
