/*
 * Implements a hold-to-charge heavy attack on top of the base weapon. While the button is held,
 * Charge is called once per physics step. Each call raises chargedPower toward 1, brightens the
 * weapon glow and charge light, and turns the look IK toward the input. FixedUpdate notices when
 * Charge stops arriving, through two flags cleared one step apart, and then calls Release. Release
 * resets the visuals, fires the base Attack past the input lock and keeps the reached charge. That
 * stored charge raises damage in applyDamage, and the live charge scales the lunge through
 * getSlashPower.
 */
using UnityEngine;

public class _ChargeWeapon : _Weapon
{
	public GameObject weaponModel;

	public AnimationCurve cameraZoomCurve;

	public Light chargeLight;

	public float chargeTime = 2f;

	public float minimumChargePower = 0.5f;

	public float chargePhysicsPullInfluence = 0.5f;

	/// <summary>
	/// Charge progress in the range 0 to 1, raised by Charge each physics step and reset to 0 by
	/// Release and Cancel.
	/// </summary>
	private float chargedPower;

	/// <summary>
	/// chargeHeld is set by Charge and cleared by the next FixedUpdate. chargeHeld2 stays true
	/// until a FixedUpdate finds chargeHeld already false, so a single step without a Charge call
	/// triggers Release.
	/// </summary>
	private bool chargeHeld;

	private bool chargeHeld2;

	private MeshRenderer[] mesh;

	private AILookAtIK lookIk;

	protected bool fullyCharged;

	/// <summary>
	/// The charge level captured at Release, so applyDamage still sees it after chargedPower has
	/// been zeroed.
	/// </summary>
	private float storedCharge;

	void Start()
	{
        CameraMovementControl _ = CameraMovementControl.instance;
        this.lookIk = PlayerGlobal.instance.GetComponentInChildren<AILookAtIK>();
		this.biggerScale = 1f;
		if (this.rollSlash)
		{
			this.attackName = "RollAttack";
		}
		if (this.debugId == "hookshot")
		{
			this.attackName = "";
		}
	}
	/// <summary>
	/// If the weapon is destroyed mid-charge, this puts the player animator back to idle so the
	/// charge pose does not remain.
	/// </summary>
	private void OnDestroy()
	{
		if (this.chargedPower > 0f)
		{
			Debug.Log("Weapon removed, reset charged anim");
			if (PlayerGlobal.instance)
			{
				PlayerGlobal.instance.PlayAnimTrigger("forceidle");
			}
		}
	}
	protected virtual void startChargeAnim()
	{
		this.animRoot.SetTrigger("charge_attack");
	}
	/// <summary>
	/// Runs a whole charge and release in one call. Charge starts a fresh charge, power is pinned
	/// to 0.5, and clearing chargeHeld2 before Release keeps FixedUpdate from releasing a second
	/// time.
	/// </summary>
	public override void ForceSlashInstant()
	{
		base.ForceSlashInstant();
		this.Charge();
		this.chargedPower = 0.5f;
		this.chargeHeld2 = false;
		this.Release();
		Debug.Log("HOOKSLASH");
	}
	public override void VisualSlash(bool playSound = true)
	{
		base.VisualSlash(playSound);
		if (this.debugId == "hookshot")
		{
			SoundEngine.Event("HookShotSlash", base.gameObject);
		}
	}
	public override void Charge()
	{
		// The first call of a charge, when chargeHeld2 is false, does the setup: it resets power,
		// starts the animations and plays the sound. Later calls go straight to accumulation. If
		// the input lock is held, the call stops after recolouring the lights.
		if (!this.chargeHeld2)
		{
			if (this.lightSource != null)
			{
				for (int i = 0; i < this.lightSource.Length; i++)
				{
					this.lightSource[i].color = this.color;
				}
			}
			if (this.inputLock.Locked(null))
			{
				return;
			}
			this.animRoot.SetInteger("weapon_type", (int)this.type);
			this.chargedPower = 0f;
			this.storedCharge = 0f;
			this.startChargeAnim();
			this.animationControl.SetBool("chargeattack", true);
			this.animationControl.SetBool("slash", false);
			this.animationControl.SetBool("full_charge", true);
			if (this.debugId != "hookshot")
			{
				SoundEngine.Event("HeavyAttackCharge", base.gameObject);
			}
			this.fullyCharged = false;
		}
		base.setSlashActive();
		// The player only turns toward the input early in the charge, below 0.2, which is 0.4 s
		// when chargeTime is 2.
		if (this.chargedPower < 0.2f)
		{
			this.control.RotateToDirection();
		}
		this.lookAtDirection();
		this.chargeHeld = true;
		this.chargeHeld2 = true;
		// Power grows linearly. With chargeTime 2 and a 0.02 s fixed step, each call adds 0.01, so
		// full charge takes 100 steps.
		this.chargedPower += Time.fixedDeltaTime / this.chargeTime;
		if (this.chargedPower > 1f)
		{
			this.chargedPower = 1f;
		}
		// Input is re-locked every step, so other attacks stay blocked for as long as the charge
		// is held.
		this.inputLock.Lock(this.slashTime);
		if (this.animRoot && this.weaponModel)
		{
			this.mesh = this.weaponModel.GetComponentsInChildren<MeshRenderer>();
		}
		float power = this.chargedPower;
		// Below full charge the glow stays under 20 (5 + power × 15). At full charge it jumps to
		// 42.5 (5 + 2.5 × 15), and fullyCharged makes the fully-charged sound play once per
		// charge.
		if (power >= 1f)
		{
			power = 2.5f;
			if (!this.fullyCharged)
			{
				this.fullyCharged = true;
				SoundEngine.Event("HeavyAttackFullyCharged", base.gameObject);
			}
		}
		if (this.mesh != null)
		{
			for (int j = 0; j < this.mesh.Length; j++)
			{
				if (this.mesh[j] != null && this.mesh[j].materials != null && this.mesh[j].materials.Length > 0 && this.mesh[j].materials[0] != null)
				{
					this.mesh[j].materials[0].SetFloat("_Glow", 5f + power * 15f);
				}
			}
		}
		this.chargeLightSource();
	}
	protected override void setNoCharge()
	{
	}
	private void chargeLightSource()
	{
		if (this.chargeLight)
		{
			this.chargeLight.enabled = true;
			this.chargeLight.intensity = this.chargedPower * 0.9f;
		}
	}
	private void lookAtDirection()
	{
		Vector3 inputVector = this.playerControl.GetInputVector();
		if (inputVector.magnitude > 0.1f)
		{
			if (this.lookIk == null)
			{
				this.lookIk = PlayerGlobal.instance.GetComponentInChildren<AILookAtIK>();
			}
			this.lookIk.LookAt(base.transform.position + Vector3.up + inputVector.normalized * 4f, this.chargedPower);
		}
	}
	/// <summary>
	/// True only while holding and below minimumChargePower. Once power passes that threshold, the
	/// weapon reports holding but not charging.
	/// </summary>
	public override bool IsCharging()
	{
		return this.chargeHeld2 && this.chargedPower < this.minimumChargePower;
	}
	public override bool IsHoldingCharge()
	{
		return this.chargeHeld2;
	}
	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		if (this.chargeHeld)
		{
			this.chargeHeld = false;
		}
		else if (this.chargeHeld2)
		{
			this.chargeHeld2 = false;
			this.Release();
		}
	}
	/// <summary>
	/// Blends slash power by charge. With influence 0.5, a charge of 0 gives 0.5 × slashPower and a
	/// charge of 1 gives the full slashPower.
	/// </summary>
	protected override float getSlashPower()
	{
		return this.slashPower * (1f - this.chargePhysicsPullInfluence + this.chargePhysicsPullInfluence * this.chargedPower);
	}
	/// <summary>
	/// Order matters here. Attack and impact run while chargedPower still holds the reached value,
	/// so the lunge and the impact scale with it. Only then is the value copied to storedCharge and
	/// zeroed.
	/// </summary>
	private void Release()
	{
		if (this.chargeLight)
		{
			this.chargeLight.enabled = false;
		}
		if (this.mesh != null)
		{
			for (int i = 0; i < this.mesh.Length; i++)
			{
				if (this.mesh[i] != null && this.mesh[i].materials != null && this.mesh[i].materials[0] != null)
				{
					this.mesh[i].materials[0].SetFloat("_Glow", 5f);
				}
			}
		}
		this.animRoot.SetBool("charge_attack", false);
		// Bypasses the input lock that Charge kept renewing during the hold.
		this.Attack(true, false);
		this.lookIk.LookAt(base.transform.position + Vector3.up, 0f);
		if (this.debugId != "hookshot")
		{
			SoundEngine.Event("HeavyAttackRelease", base.gameObject);
		}
		// Impact power is twice the charge, so it ranges from 0 to 2.
		this.impact(this.chargedPower * 2f);
		this.fullyCharged = false;
		this.storedCharge = this.chargedPower;
		this.chargedPower = 0f;
	}
	/// <summary>
	/// Drops the charge without attacking. The visuals and flags reset as in Release, but there is
	/// no Attack, no impact and no storedCharge update.
	/// </summary>
	public override void Cancel()
	{
		if (this.chargeLight)
		{
			this.chargeLight.enabled = false;
		}
		if (this.mesh != null)
		{
			for (int i = 0; i < this.mesh.Length; i++)
			{
				this.mesh[i].materials[0].SetFloat("_Glow", 5f);
			}
		}
		this.animRoot.SetBool("charge_attack", false);
		this.lookIk.LookAt(base.transform.position + Vector3.up, 0f);
		this.fullyCharged = false;
		this.chargeHeld2 = (this.chargeHeld = false);
		this.chargedPower = 0f;
	}
	/// <summary>
	/// Always uses the Standard damage type and does not notify attackReference. A release from
	/// full charge (storedCharge 1) multiplies damage by 1.5 before the enchant modifier applies.
	/// </summary>
	protected override bool applyDamage(Damageable dmg, Vector3 impactPos)
	{
		float damage = this.baseDamage * Inventory.GetMeleeDamageModifier();
		if (this.storedCharge >= 1f)
		{
			damage *= 1.5f;
		}
		if (EnchantController.instance)
		{
			damage = EnchantController.instance.DamageModifier(damage);
		}
		return dmg.ReceiveDamage(damage, this.poiseDamage, base.transform.position, impactPos, Damageable.DamageType.Standard, 1f);
	}


}
