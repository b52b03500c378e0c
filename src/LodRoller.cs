/*
 * Controls the rolling form of a boss that takes over from its master object. While airborne it
 * turns toward the player. When Anim_Land grounds it, it spins briefly and then accelerates in a
 * fixed line. A wall hit ends the roll and bounces it back and up, and it falls with extra gravity
 * until a downward ray finds ground. At that point it disables itself and hands position, rotation
 * and velocity back to the master. One raycast buffer is shared by every query. A tracked silence
 * effect is released once the player's speed recovers.
 */
using UnityEngine;

public class LodRoller : MonoBehaviour
{
	public Transform roomCentre;

	/// <summary>
	/// Vector from the roller to the player. It is refreshed while rolling and during the post-hit
	/// timer. The normalized copy becomes the roll direction at landing.
	/// </summary>
	private Vector3 pDist;

	private Vector3 pDistN;

	private Rigidbody body;

	private bool onGround;

	/// <summary>
	/// Unit direction fixed at landing, multiplied by speed each rolling step.
	/// </summary>
	private Vector3 velocity;

	private float rollOnTheSpotTimer;

	private float speed;

	public LodBoss2 master;

	public ParticleSystem dustParticles;

	public ParticleSystem sparkParticles;

	private Animator anim;

	public AnimationCurve heightCurve;

	public AnimationCurve glowCurve;

	private bool isRolling;

	public float maxRollSpeed = 75f;

	public float rollAccel = 25f;

	private Vector3 temp;

	public DamageableLordOfDoors dmg;

	/// <summary>
	/// Shared by the wall, damage and landing casts. Each cast overwrites it, and only the first 50
	/// hits are kept.
	/// </summary>
	private RaycastHit[] hitData = new RaycastHit[50];

	private SkinnedMeshRenderer[] renderList;

	private MaterialPropertyBlock _propBlock;

	private float dmgRadius = 2.8f;

	public LodSounds soundObject;

	private float rotTween;

	private Quaternion startRot;

	private bool didDamageThisRoll;

	private float endRollTimer;

	private SilenceEffect silenceEffect;

	private void Start()
	{
		this.body = base.GetComponent<Rigidbody>();
		this.anim = base.GetComponent<Animator>();
		this.renderList = base.GetComponentsInChildren<SkinnedMeshRenderer>();
		this._propBlock = new MaterialPropertyBlock();
	}

	/// <summary>
	/// Resets per-roll state on every hand-over. The null checks fetch components here because
	/// OnEnable can run before Start.
	/// </summary>
	private void OnEnable()
	{
		this.startRot = base.transform.rotation;
		this.rotTween = 0f;
		this.onGround = false;
		this.isRolling = true;
		if (this.renderList == null)
		{
			this.renderList = base.GetComponentsInChildren<SkinnedMeshRenderer>();
			this._propBlock = new MaterialPropertyBlock();
		}
		if (this.anim == null)
		{
			this.anim = base.GetComponent<Animator>();
		}
		this.setGlow(0f);
		this.anim.SetFloat("roll_speed", 0f);
	}

	private void setGlow(float g)
	{
		// Clamps g to the range 0 to 1.
		if (g > 1f)
		{
			g = 1f;
		}
		if (g < 0f)
		{
			g = 0f;
		}
		for (int i = 0; i < this.renderList.Length; i++)
		{
			this.renderList[i].GetPropertyBlock(this._propBlock);
			this._propBlock.SetFloat("_Glow", g);
			this.renderList[i].SetPropertyBlock(this._propBlock);
		}
	}

	private void Update()
	{
		if (this.dmg)
		{
			this.dmg.ExternalUpdate();
		}
	}

	private void FixedUpdate()
	{
		this.updateSilence();
		if (this.isRolling)
		{
			this.updateRoll();
			return;
		}
		// After a wall hit, endRollTimer falls from 1 to 0 over one second, so glowCurve is
		// sampled from 0 to 1. That drives both the glow and the animator's roll_speed.
		this.setGlow(this.glowCurve.Evaluate(1f - this.endRollTimer));
		this.anim.SetFloat("roll_speed", this.glowCurve.Evaluate(1f - this.endRollTimer));
		if (this.endRollTimer > 0f)
		{
			this.pDist = PlayerGlobal.instance.transform.position - base.transform.position;
			this.pDistN = this.pDist.normalized;
			this.endRollTimer -= Time.fixedDeltaTime / 1f;
		}
		// Adds 2 units per step of extra downward speed on top of the physics gravity.
		this.body.velocity += Vector3.down * 2f;
		this.checkLanding();
	}

	private void updateRoll()
	{
		this.pDist = PlayerGlobal.instance.transform.position - base.transform.position;
		this.pDistN = this.pDist.normalized;
		if (!this.onGround)
		{
			// Atan2(x, z) gives the yaw measured from +z. For example, a player straight along +x
			// gives 90 degrees.
			float angle = Mathf.Atan2(this.pDistN.x, this.pDistN.z) * Mathf.Rad2Deg;
			base.transform.rotation = Quaternion.Lerp(this.startRot, Quaternion.Euler(0f, angle, 0f), this.rotTween);
			// rotTween grows by 1 per second. Once it reaches 1, an airborne roller just holds its
			// facing until Anim_Land.
			if (this.rotTween < 1f)
			{
				this.rotTween += Time.fixedDeltaTime / 1f;
				return;
			}
		}
		else
		{
			// Anim_Land sets this to 0.1, giving about a tenth of a second of spinning in place
			// with double particles.
			if (this.rollOnTheSpotTimer > 0f)
			{
				ScreenShake.Shake(2f, 5, 0f, null);
				this.rollOnTheSpotTimer -= Time.fixedDeltaTime;
				this.emitParticles(2f);
				return;
			}
			ScreenShake.Shake(5f, 5, 0f, null);
			if (this.speed < this.maxRollSpeed)
			{
				// At a 0.02 s step the fraction is 0.5, so speed goes 0, 37.5, 56.25 and so on
				// toward 75 without ever reaching it exactly.
				this.speed = Mathf.Lerp(this.speed, this.maxRollSpeed, Time.fixedDeltaTime * this.rollAccel);
			}
			this.emitParticles(1f);
			this.body.velocity = this.velocity * this.speed;
			float angle = Mathf.Atan2(this.velocity.normalized.x, this.velocity.normalized.z) * Mathf.Rad2Deg;
			base.transform.rotation = Quaternion.Lerp(base.transform.rotation, Quaternion.Euler(0f, angle, 0f), Time.fixedDeltaTime * 10f);
			this.checkCollisions();
		}
	}

	private void checkCollisions()
	{
		// The ray starts 1 unit up and 1 ahead and reaches 2 further. Any solid hit ends the roll
		// before damage is checked.
		if (Physics.RaycastNonAlloc(base.transform.position + Vector3.up + base.transform.forward, base.transform.forward, this.hitData, 2f, (int)Globals.instance.solidLayers) > 0)
		{
			this.endRoll();
		}
		if (!this.didDamageThisRoll)
		{
			this.checkPlayerDamage();
		}
	}

	private void checkPlayerDamage()
	{
		// No layer mask, so any collider counts, but only Player-tagged objects with
		// DamageablePlayer take damage. didDamageThisRoll limits this to one hit per roll, and
		// switchbackToMaster clears it.
		int hitCount = Physics.SphereCastNonAlloc(base.transform.position + Vector3.up + base.transform.forward, this.dmgRadius, base.transform.forward, this.hitData, 2f);
		for (int i = 0; i < hitCount; i++)
		{
			if (this.hitData[i].collider.gameObject.CompareTag("Player"))
			{
				DamageablePlayer component = this.hitData[i].collider.gameObject.GetComponent<DamageablePlayer>();
				if (component)
				{
					this.didDamageThisRoll = true;
					component.ReceiveDamage(1f, 1f, this.hitData[i].point, this.hitData[i].point, Damageable.DamageType.Standard, 1f);
				}
			}
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere(base.transform.position + Vector3.up + base.transform.forward, this.dmgRadius);
	}

	private void checkLanding()
	{
		// Casting 2 units down from 1 unit up means ground within 1 unit below the pivot counts as
		// landed.
		if (Physics.RaycastNonAlloc(base.transform.position + Vector3.up, Vector3.down, this.hitData, 2f, (int)Globals.instance.solidLayers) > 0)
		{
			this.switchbackToMaster();
		}
	}

	private void emitParticles(float multi = 1f)
	{
		// The int cast truncates: multi 1 emits 1 dust and 5 sparks, and multi 2 emits 2 and 10.
		this.dustParticles.Emit((int)(1f * multi));
		this.sparkParticles.Emit((int)(5f * multi));
	}

	public void Anim_Land()
	{
		this.emitParticles(2f);
		Debug.Log("Land Roll");
		this.onGround = true;
		ScreenShake.ShakeXY(4f, 8f, 12, 0f, null);
		this.rollOnTheSpotTimer = 0.1f;
		this.speed = 0f;
		// Locks the roll to the player's direction at this moment, so the roller does not steer
		// afterward.
		this.velocity = this.pDistN;
		this.playSound("Lord_BettyRollingLand");
	}

	private void playSound(string id)
	{
		this.soundObject.PlaySound(id);
	}

	private void endRoll()
	{
		ScreenShake.ShakeVector(this.velocity.normalized, 15f, 12, -1f, null);
		this.isRolling = false;
		// Bounces back against the travel direction at 15 and throws the roller upward at 100.
		this.body.velocity = -this.velocity * 15f + Vector3.up * 100f;
		this.endRollTimer = 1f;
		this.playSound("Lord_BettyRollingHit");
	}

	private void switchbackToMaster()
	{
		Debug.Log("ROLL: End");
		// The roller disables itself, then places and enables the master. Its velocity is passed
		// on before the body is zeroed.
		base.gameObject.SetActive(false);
		this.master.transform.position = base.transform.position;
		this.master.transform.rotation = base.transform.rotation;
		this.master.gameObject.SetActive(true);
		this.didDamageThisRoll = false;
		this.master.EndRoll(this.body.velocity);
		this.body.velocity = Vector3.zero;
	}

	public void Anim_EndedRoll()
	{
		this.switchbackToMaster();
	}

	public void TrackSilence(SilenceEffect s)
	{
		this.silenceEffect = s;
	}

	private void updateSilence()
	{
		// A silence effect that is no longer locked is dropped, and the player's speed multiplier
		// goes back to 1.
		if (this.silenceEffect != null && !this.silenceEffect.IsLocked())
		{
			Debug.Log("Silent release LODRoller");
			this.silenceEffect = null;
			PlayerGlobal.instance.speedMultiplier = 1f;
		}
		// If it is still locked but the player is back to at least 0.8 speed, the roller unlocks
		// it itself.
		if (this.silenceEffect != null && PlayerGlobal.instance.speedMultiplier >= 0.8f)
		{
			this.silenceEffect.Unlock();
			this.silenceEffect = null;
		}
	}
}
