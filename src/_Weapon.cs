/*
 * Base melee weapon driven by physics steps. Attack spends stamina, locks input, starts the
 * animation and sets a slash timer. updateAttack then lunges the player along slashVector until
 * that timer runs out and finishSlash resets state. Hit detection is separate: sphere casts sweep
 * behind the transform's forward, and each accepted target goes through hitSomething. hitSomething
 * applies the overridable applyDamage and adds sparks, slash lines, sound and arrow-bar charge.
 * Initialise must run first, because nearly everything uses the components it caches.
 */
using System;
using UnityEngine;

public class _Weapon : BufferableInput
{
	public string debugId = "light attack";

	public float baseDamage;

	public float poiseDamage;

	public float slashPower;

	public float slashTime;

	public AnimationCurve slashSpeedTween;

	public float slashRadius = 1f;

	public float stamina = 1f;

	public SlashRing swordSlash;

	public GameObject slashPrefab;

	public GameObject slashLinePrefab;

	public GameObject sparkPrefab;

	public Color color;

	public bool switchDirectionsOnSwing = true;

	/// <summary>
	/// Multiplier on slash duration and cast distance. ForceSlashInstant raises it to 1.25, and
	/// Attack consumes it and resets it to 1.
	/// </summary>
	protected float extraSlashPower = 1f;

	protected string attackName = "SwordSwing";

	protected _Enchant weaponEnchant;

	public float minSlashRot = 15f;

	public float maxSlashRot = 30f;

	public float biggerScale = 1.2f;

	public _Weapon.WeaponType type;

	protected PlayerAnimation animationControl;

	protected Animator animRoot;

	protected WeaponControl control;

	/// <summary>
	/// Seconds left in the current slash; a positive value means an attack is running.
	/// </summary>
	private float slashTimer;

	/// <summary>
	/// Set to 0.9 when the attack used up the last stamina, otherwise 1. It slows the timer
	/// countdown and the lunge, and selects the bigger final swing in VisualSlash.
	/// </summary>
	private float timeModifier;

	private const float lastSlashDelay = 0f;

	private Vector3 slashVector;

	/// <summary>
	/// Countdown in physics steps. setSlashActive sets it to 5 and FixedUpdate decrements it, so
	/// IsSlashActive stays true for five steps after the last set.
	/// </summary>
	protected int slashActive;

	protected CharacterMovementControl playerControl;

	protected InputLock inputLock;

	protected WeaponAttackReferences attackReference;

	protected Light[] lightSource;

	private bool animIsHeavy;

	private bool didAttack;

	public bool rollSlash;

	private Vector3 slashRingLocalPos;

	private bool attacking;

	private bool checkBulletDeflections;

	public Damageable.DamageType damageType;

	private Vector3 targetCheckPos;

	private Vector3 targetCheckStartPos;

	private Vector3 targetDiff;

	private Vector3 impactPos;

	private bool playedHitSoundThisFrame;

	/// <summary>
	/// Extra arrow charges counted from repeated DamageSingle hits. Each GainCharge adds them, and
	/// addArrowCharge clears them.
	/// </summary>
	private int addCharges;

	/// <summary>
	/// The first DamageSingle hit in the current sweep. Any later ones in the same sweep add to
	/// addCharges instead.
	/// </summary>
	private DamageSingle lastSingular;

	private bool hitAtLeastOne;

	private bool sparkedThisFrame;

	private bool isUpgraded;

	private bool holsterOverride;

	public enum WeaponType
	{
		None,
		Sword,
		Hammer,
		Dagger,
		Greatsword,
		Umbrella
	}
	/// <summary>
	/// Caches components from the WeaponControl's object and passes the weapon type to the
	/// animator. Umbrella has no case here, so it leaves weapon_type unchanged until Attack sets
	/// it.
	/// </summary>
	public virtual void Initialise(WeaponControl wc)
	{
		this.playerControl = wc.gameObject.GetComponent<CharacterMovementControl>();
		this.animationControl = wc.gameObject.GetComponentInChildren<PlayerAnimation>();
		this.animRoot = this.animationControl.GetComponent<Animator>();
		this.attackReference = base.GetComponent<WeaponAttackReferences>();
		this.lightSource = base.GetComponentsInChildren<Light>();
		this.weaponEnchant = base.GetComponentInChildren<_Enchant>();
		switch (this.type)
		{
		case _Weapon.WeaponType.None:
			this.animRoot.SetInteger("weapon_type", 0);
			break;
		case _Weapon.WeaponType.Sword:
			this.animRoot.SetInteger("weapon_type", 1);
			break;
		case _Weapon.WeaponType.Hammer:
			this.animRoot.SetInteger("weapon_type", 2);
			break;
		case _Weapon.WeaponType.Dagger:
			this.animRoot.SetInteger("weapon_type", 3);
			break;
		case _Weapon.WeaponType.Greatsword:
			this.animRoot.SetInteger("weapon_type", 4);
			break;
		}
		this.inputLock = wc.gameObject.GetComponent<InputLock>();
		this.control = wc;
	}

	public void SetColor(Color c)
	{
		this.color = c;
		if (this.swordSlash)
		{
			this.swordSlash.SetColor(c);
		}
	}

	/// <summary>
	/// Stores the flag so SetHolsterOverride can restore it later.
	/// </summary>
	public void SetHeavy(bool isHeavy)
	{
		this.animIsHeavy = isHeavy;
		this.animRoot.SetBool("heavy_weapon", isHeavy);
		this.animRoot.SetFloat("heavy_weapon_f", isHeavy ? 1f : 0f);
	}

	protected void setSlashActive()
	{
		this.slashActive = 5;
	}

	/// <summary>
	/// Runs after Update, so the slash ring's parent follows the weapon's position for the frame.
	/// </summary>
	private void LateUpdate()
	{
		if (this.swordSlash != null)
		{
			this.swordSlash.transform.parent.position = base.transform.position;
		}
	}

	/// <summary>
	/// A buffered press is retried every step until Attack succeeds and clears the buffer.
	/// Bullet-deflection checks repeat every step while they are enabled.
	/// </summary>
	protected virtual void FixedUpdate()
	{
		if (this.buffered)
		{
			this.Attack(false, true);
		}
		if (this.checkBulletDeflections)
		{
			this.checkBulletHits();
		}
		this.updateAttack();
		if (this.slashActive > 0)
		{
			this.slashActive--;
		}
	}

	public void StopBulletDeflection()
	{
		this.checkBulletDeflections = false;
	}

	public virtual bool Attack(bool bypassInputLock = false, bool playSound = true)
	{
		// Fails when no stamina is left or when the lock is held. bypassInputLock lets charged
		// releases fire through the lock that the charge itself set.
		if (this.control.GetStamina() <= 0f || (!bypassInputLock && this.inputLock.Locked(this)))
		{
			return false;
		}
		this.setNoCharge();
		if (this.rollSlash)
		{
			this.animRoot.SetFloat("roll_slash", 1f);
		}
		this.animRoot.SetInteger("weapon_type", (int)this.type);
		this.setSlashActive();
		this.control.UseStamina(this.stamina);
		// If stamina is at or below zero after paying, the slower final-swing variant is used.
		if (this.control.GetStamina() <= 0f)
		{
			this.timeModifier = 0.9f;
		}
		else
		{
			this.timeModifier = 1f;
		}
		this.startPlayerAnimation();
		float slashDuration = this.slashTime * Inventory.GetDexterityModifier();
		// Example: slashTime 0.5, dexterity modifier 1, extraSlashPower 1 and timeModifier 0.9
		// give a lock of about 0.456 s. The slash itself runs about 0.556 s, so the lock releases
		// 0.1 s before it ends.
		this.inputLock.Lock(slashDuration * this.extraSlashPower / this.timeModifier - 0.1f);
		this.clearBuffer();
		this.updateDirectionVector();
		// extraSlashPower is read here and reset two lines below, so it affects only this one
		// attack.
		this.slashTimer = slashDuration * this.extraSlashPower;
		this.attacking = true;
		this.extraSlashPower = 1f;
		this.didAttack = true;
		return true;
	}

	protected virtual void setNoCharge()
	{
		this.animationControl.SetBool("chargeattack", false);
	}

	/// <summary>
	/// Spawns a new ring from slashPrefab on every call, replaces swordSlash with it, and scales it
	/// horizontally by melee range. The final-swing branch triggers the ring at biggerScale and
	/// swaps in the FinalSwordSwing sound only for the default attack name.
	/// </summary>
	public virtual void VisualSlash(bool playSound = true)
	{
		this.attacking = true;
		if (this.lightSource != null)
		{
			for (int i = 0; i < this.lightSource.Length; i++)
			{
				if (this.lightSource[i] != null)
				{
					this.lightSource[i].color = this.color;
				}
			}
		}
		if (this.slashPrefab)
		{
			GameObject slash = UnityEngine.Object.Instantiate<GameObject>(this.slashPrefab, base.transform.position, base.transform.rotation);
			this.swordSlash = slash.GetComponentInChildren<SlashRing>();
			if (this.swordSlash)
			{
				this.slashRingLocalPos = this.swordSlash.transform.localPosition;
				float meleeRangeModifier = Inventory.GetMeleeRangeModifier();
				this.swordSlash.SetColor(this.color);
				this.swordSlash.swingTime *= Inventory.GetDexterityModifier();
				slash.transform.localScale = new Vector3(meleeRangeModifier, 1f, meleeRangeModifier);
			}
		}
		if (this.swordSlash)
		{
			// The ring's direction is the inverse of control.slashDirection.
			this.swordSlash.SetDirection(!this.control.slashDirection);
		}
		if (this.timeModifier < 1f)
		{
			if (this.swordSlash)
			{
				this.swordSlash.Trigger(this.biggerScale, "FinalSwordSwing");
			}
			if (playSound)
			{
				if (this.attackName == "SwordSwing")
				{
					SoundEngine.Event("FinalSwordSwing", base.gameObject);
				}
				else
				{
					SoundEngine.Event(this.attackName, base.gameObject);
				}
			}
		}
		else
		{
			if (this.swordSlash)
			{
				this.swordSlash.Trigger(1f, "SwordSwing");
			}
			if (playSound)
			{
				SoundEngine.Event(this.attackName, base.gameObject);
			}
		}
	}

	/// <summary>
	/// With no input, the previous slashVector is kept, so the lunge repeats the last direction.
	/// Otherwise the vector points along the input at 1.2 × slash power, and the player is turned
	/// toward it.
	/// </summary>
	protected virtual void updateDirectionVector()
	{
		Vector3 inputVector = this.playerControl.GetInputVector();
		if (inputVector.magnitude > 0f)
		{
			this.slashVector = inputVector.normalized * 1.2f * this.getSlashPower();
			this.playerControl.UpdateRotation(1f, inputVector, 180f);
		}
	}

	protected virtual float getSlashPower()
	{
		return this.slashPower;
	}

	protected virtual void startPlayerAnimation()
	{
		this.animRoot.SetBool("full_charge", false);
		if (this.animationControl)
		{
			this.animationControl.Slash(this.control.slashDirection);
		}
	}

	public void SetSlashDirection(bool d)
	{
		if (this.swordSlash)
		{
			this.swordSlash.SetDirection(!this.control.slashDirection);
		}
	}

	public void ForceSlashDirection(bool d)
	{
		if (this.swordSlash)
		{
			this.swordSlash.SetDirection(d);
		}
	}

	public bool IsAttacking()
	{
		return this.slashTimer > 0f && this.attacking;
	}

	public virtual bool ShouldShowWeaponInHand()
	{
		return this.slashTimer > 0f;
	}

	protected void updateAttack()
	{
		if (this.slashTimer > 0f)
		{
			this.control.AttackInProgress();
			this.slashTimer -= Time.fixedDeltaTime * this.timeModifier;
			if (this.slashTimer <= 0f)
			{
				this.finishSlash();
				this.playerControl.SetCanLimitVelocity(true);
			}
			else
			{
				this.playerControl.SetCanLimitVelocity(false);
			}
			// Progress is measured against the unscaled slashTime. When the dexterity modifier or
			// extraSlashPower is above 1, the timer starts higher, so t begins below 0.
			float t = 1f - this.slashTimer / this.slashTime;
			// While extraSlashPower is above 1, speed falls linearly with t instead of following
			// slashSpeedTween.
			float speedFactor = (this.extraSlashPower > 1f) ? (1f - t) : this.slashSpeedTween.Evaluate(t);
			if (!PlayerGlobal.instance.InputPaused())
			{
				float speed = speedFactor * this.timeModifier;
				float dexterityLevel = Inventory.GetDexterityLevel();
				// Lunge speed grows 30% per dexterity level; for example, level 2 gives 1.6 × the
				// base.
				this.playerControl.SetVelocity(this.slashVector * (speed * (1f + dexterityLevel * 0.3f)));
			}
		}
	}

	/// <summary>
	/// True in the last 0.2 s of a slash and whenever no slash is running.
	/// </summary>
	public bool MainSlashOver()
	{
		return this.slashTimer <= 0.2f;
	}

	public virtual void Cancel()
	{
		this.checkBulletDeflections = false;
		this.finishSlash();
	}

	/// <summary>
	/// The animator's end-of-slash flags are cleared only when attackReference allows it, while
	/// velocity limiting is restored in either case.
	/// </summary>
	protected virtual void finishSlash()
	{
		this.checkBulletDeflections = false;
		this.didAttack = false;
		this.slashTimer = 0f;
		this.extraSlashPower = 1f;
		if (this.attackReference.CanFinishSlash())
		{
			this.animationControl.EndSlash();
			this.animationControl.SetBool("chargeattack", false);
			this.animationControl.SetBool("full_charge", false);
		}
		this.playerControl.SetCanLimitVelocity(true);
		if (this.rollSlash)
		{
			this.animRoot.SetFloat("roll_slash", 0f);
		}
	}

	public bool IsDoingAttack()
	{
		return this.didAttack;
	}

	public bool IsSlashActive()
	{
		return this.slashActive > 0;
	}

	public virtual bool IsActive()
	{
		return this.IsSlashActive();
	}

	public virtual void ForceSlashInstant()
	{
		this.extraSlashPower = 1.25f;
	}

	public virtual void Charge()
	{
	}

	public virtual bool IsCharging()
	{
		return false;
	}

	public virtual bool IsHoldingCharge()
	{
		return false;
	}

	public void CheckDamage()
	{
		this.checkCollisions();
	}

	public void CheckBulletCollisions()
	{
		this.checkBulletDeflections = true;
		this.checkBulletHits();
	}

	/// <summary>
	/// Casts a sphere of slashRadius scaled by melee range. It starts one radius behind the body
	/// centre along forward and sweeps backwards by extraSlashPower. The distance of the first
	/// Shield-tagged result in the array caps which hits count.
	/// </summary>
	protected virtual void checkCollisions()
	{
		this.hitAtLeastOne = false;
		this.sparkedThisFrame = false;
		this.attacking = false;
		this.checkBulletDeflections = false;
		this.playedHitSoundThisFrame = false;
		float radius = this.slashRadius;
		float meleeRangeModifier = Inventory.GetMeleeRangeModifier();
		radius = this.slashRadius * meleeRangeModifier;
		Vector3 pos = base.transform.position + this.playerControl.GetCentrePoint() - base.transform.forward * radius;
		this.lastSingular = null;
		RaycastHit[] array = Physics.SphereCastAll(base.transform.position + this.playerControl.GetCentrePoint() - base.transform.forward * radius, radius, -base.transform.forward, this.extraSlashPower, -1, QueryTriggerInteraction.Collide);
		float shieldDistance = 9999f;
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].collider.gameObject.tag == "Shield")
			{
				shieldDistance = array[i].distance;
				break;
			}
		}
		for (int j = 0; j < array.Length; j++)
		{
			if (!(array[j].collider.gameObject == this.control.gameObject) && array[j].distance <= shieldDistance)
			{
				Damageable.DamageType damageType = this.damageType;
				Damageable component = array[j].collider.gameObject.GetComponent<Damageable>();
				if (component && !component.IsInvul() && component.CanHit(base.transform.position, damageType))
				{
					this.targetCheckPos = component.transform.position;
					this.targetCheckPos.y = base.transform.position.y + this.playerControl.GetCentrePoint().y;
					this.targetCheckStartPos = base.transform.position + this.playerControl.GetCentrePoint();
					this.targetDiff = this.targetCheckPos - this.targetCheckStartPos;
					RaycastHit raycastHit;
					// Two rays go from the body centre to the target at body height: one against
					// all layers, and one against solid layers that ignores triggers. The target
					// is hit directly if the first ray is clear, or if its collider is not a
					// Shield and the second ray found nothing solid. Otherwise, if the first ray
					// stopped on a different collider that is Damageable, that blocker takes the
					// hit instead.
					Physics.Raycast(this.targetCheckStartPos, this.targetDiff.normalized, out raycastHit, this.targetDiff.magnitude, -1);
					RaycastHit raycastHit2;
					Physics.Raycast(this.targetCheckStartPos, this.targetDiff.normalized, out raycastHit2, this.targetDiff.magnitude, Globals.instance.solidLayers, QueryTriggerInteraction.Ignore);
					int solidHit = 0;
					if (raycastHit2.collider != null)
					{
						solidHit = (int)Globals.instance.solidLayers & 1 << raycastHit2.collider.gameObject.layer;
					}
					if (raycastHit.collider == null || (raycastHit.collider.tag != "Shield" && solidHit == 0))
					{
						this.hitSomething(pos, component, array[j]);
					}
					else if (raycastHit.collider != array[j].collider)
					{
						component = raycastHit.collider.GetComponent<Damageable>();
						if (component)
						{
							this.hitSomething(pos, component, raycastHit);
						}
					}
				}
			}
		}
		// Arrow charge is gained at most once per sweep, however many targets were hit.
		if (this.hitAtLeastOne)
		{
			this.addArrowCharge(1);
		}
	}

	private void spawnSlashLine(Vector3 impactPos)
	{
		if (!this.slashLinePrefab)
		{
			return;
		}
		// side mirrors the line for the swing direction. The tilt is a random angle between
		// minSlashRot and maxSlashRot, negated and flipped on X when slashDirection is true.
		float side = this.control.slashDirection ? -1f : 1f;
		SlashLine component = UnityEngine.Object.Instantiate<GameObject>(this.slashLinePrefab, impactPos, base.transform.rotation * Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(this.minSlashRot, this.maxSlashRot) * side)).GetComponent<SlashLine>();
		if (component)
		{
			component.transform.localScale = new Vector3(side, 1f, 1f);
		}
	}

	/// <summary>
	/// Uses the same backward sweep as checkCollisions, but with an unscaled radius, no shield or
	/// line-of-sight tests, and only HitBackProjectile targets.
	/// </summary>
	protected virtual void checkBulletHits()
	{
		this.playedHitSoundThisFrame = false;
		Vector3 pos = base.transform.position + this.playerControl.GetCentrePoint() - base.transform.forward * this.slashRadius;
		this.hitAtLeastOne = false;
		RaycastHit[] array = Physics.SphereCastAll(base.transform.position + this.playerControl.GetCentrePoint() - base.transform.forward * this.slashRadius, this.slashRadius, -base.transform.forward, this.extraSlashPower, -1, QueryTriggerInteraction.Collide);
		for (int i = 0; i < array.Length; i++)
		{
			if (!(array[i].collider.gameObject == this.control.gameObject))
			{
				HitBackProjectile component = array[i].collider.gameObject.GetComponent<HitBackProjectile>();
				if (component && !component.IsInvul())
				{
					this.hitSomething(pos, component, array[i]);
				}
			}
		}
		if (this.hitAtLeastOne)
		{
			this.addArrowCharge(1);
		}
	}

	/// <summary>
	/// Everything after applyDamage runs only when the damage was accepted. hitAtLeastOne ORs in
	/// each target's refuel flag, so one refuelling hit is enough. The hit sound plays once per
	/// sweep of either kind, and a spark appears once per checkCollisions sweep.
	/// </summary>
	protected void hitSomething(Vector3 origin, Damageable dmg, RaycastHit hit)
	{
		this.impactPos = hit.collider.ClosestPoint(origin);
		if (this.applyDamage(dmg, this.impactPos))
		{
			if (dmg)
			{
				this.hitAtLeastOne |= dmg.ShouldRefuelArrowCharge();
			}
			else
			{
				this.hitAtLeastOne = true;
			}
			DamageSingle component = dmg.gameObject.GetComponent<DamageSingle>();
			if (component != null)
			{
				if (this.lastSingular == null)
				{
					this.lastSingular = component;
				}
				else
				{
					this.addCharges++;
				}
			}
			SoundEngine.Switch("SwordCollision", "Default", base.gameObject);
			this.impactPos = hit.collider.ClosestPoint(origin);
			if (dmg.ShouldSparkWhenHit())
			{
				if (!this.sparkedThisFrame)
				{
					this.createSpark(this.impactPos);
				}
				this.sparkedThisFrame = true;
			}
			this.control.SuccessfulHit(dmg, this.baseDamage);
			if (this.weaponEnchant)
			{
				this.weaponEnchant.ActiveAbility(dmg, this.baseDamage);
			}
			dmg.GetComponent<DamageableVine>();
			if (dmg.spawnSlashEffects)
			{
				this.spawnSlashLine(this.impactPos);
			}
			if (!this.playedHitSoundThisFrame)
			{
				this.playedHitSoundThisFrame = true;
				SoundEngine.Event("SwordHit", null);
			}
		}
	}

	/// <summary>
	/// Each of the n gains adds 1 + addCharges. For example, n of 1 with two extra DamageSingle
	/// hits gives 3. addCharges is cleared even when no bar exists.
	/// </summary>
	protected virtual void addArrowCharge(int n = 1)
	{
		if (UIArrowChargeBar.instance)
		{
			for (int i = 0; i < n; i++)
			{
				UIArrowChargeBar.instance.GainCharge(1 + this.addCharges);
			}
		}
		this.addCharges = 0;
	}

	/// <summary>
	/// attackReference is notified before ReceiveDamage, so it is told even when the target rejects
	/// the damage.
	/// </summary>
	protected virtual bool applyDamage(Damageable dmg, Vector3 impactPos)
	{
		float damage = this.baseDamage * Inventory.GetMeleeDamageModifier();
		Damageable.DamageType damageType = this.damageType;
		if (this.attackReference)
		{
			this.attackReference.DidDamageWithWeapon();
		}
		return dmg.ReceiveDamage(damage, this.poiseDamage, base.transform.position, impactPos, damageType, 1f);
	}

	private void createSpark(Vector3 pos)
	{
		if (this.sparkPrefab)
		{
			Vector3 to = base.transform.position - pos;
			UnityEngine.Object.Instantiate<GameObject>(this.sparkPrefab, pos, Quaternion.LookRotation(to.normalized));
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		if (this.playerControl != null)
		{
			Gizmos.DrawLine(base.transform.position + this.playerControl.GetCentrePoint(), this.impactPos);
			Gizmos.DrawWireSphere(base.transform.position + this.playerControl.GetCentrePoint() - base.transform.forward * this.slashRadius, this.slashRadius);
		}
		else
		{
			Gizmos.DrawWireSphere(base.transform.position - base.transform.forward * this.slashRadius, this.slashRadius);
		}
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(this.targetCheckStartPos, this.targetCheckPos);
	}

	protected virtual void impact(float power = 1f)
	{
	}

	public void SetUpgraded()
	{
		this.isUpgraded = true;
	}

	public virtual void SetHolstered(bool value)
	{
		this.SetHolsterOverride(value);
	}

	public virtual void HeavyEnchantEffect(Vector3 p, float d, float r)
	{
	}

	/// <summary>
	/// While holstered, the animator's heavy flags read false; releasing the holster restores the
	/// value last given to SetHeavy.
	/// </summary>
	public void SetHolsterOverride(bool value)
	{
		this.holsterOverride = value;
		bool heavy = !this.holsterOverride && this.animIsHeavy;
		this.animRoot.SetBool("heavy_weapon", heavy);
		this.animRoot.SetFloat("heavy_weapon_f", heavy ? 1f : 0f);
	}
}
