/*
 * A weapon whose attack starts with a fixed-length windup instead of swinging at once. Attack only
 * arms doWindup. FixedUpdate then calls Charge each step in place of the base update until
 * windupTimer reaches 1. Charge then calls Release, which runs the base Attack through the input
 * lock and schedules swingImpact two physics steps later.
 */
using UnityEngine;

public class _Weapon_Windup : _Weapon
{
	public GameObject weaponModel;

	public float windupTime;

	private float windupTimer;

	private bool chargeHeld;

	private MeshRenderer mesh;

	private bool doWindup;

	private float activeWeaponTimer;

	private int impactTimer;

	protected override void FixedUpdate()
	{
		// During the windup the base FixedUpdate is skipped, so buffered input, bullet checks and
		// the slash timer all pause.
		if (this.doWindup)
		{
			if (this.windupTimer < 1f)
			{
				this.Charge();
			}
		}
		else
		{
			base.FixedUpdate();
		}
		if (this.impactTimer > 0)
		{
			this.impactTimer--;
			if (this.impactTimer <= 0)
			{
				this.swingImpact();
			}
		}
	}

	public override bool ShouldShowWeaponInHand()
	{
		return base.ShouldShowWeaponInHand() || this.doWindup;
	}

	public override void Charge()
	{
		if (!this.chargeHeld)
		{
			if (this.inputLock.Locked(null))
			{
				return;
			}
			// showWeapon fires once, 0.05 s into the windup.
			this.activeWeaponTimer = 0.05f;
			if (this.swordSlash)
			{
				this.animationControl.SetBool("right", this.swordSlash.GetDirection() && this.switchDirectionsOnSwing);
			}
			else
			{
				this.animationControl.SetBool("right", false);
			}
			this.windupTimer = 0f;
			this.animRoot.SetTrigger("charge_attack");
			Debug.Log("FALSE SLASH");
			this.animRoot.SetBool("slash", false);
			SoundEngine.Event("HeavyAttackCharge", base.gameObject);
		}
		this.chargeHeld = true;
		// With windupTime 0.5 and a 0.02 s step, the timer reaches 1 after 25 calls.
		this.windupTimer += Time.fixedDeltaTime / this.windupTime;
		if (this.activeWeaponTimer > 0f)
		{
			this.activeWeaponTimer -= Time.fixedDeltaTime;
			if (this.activeWeaponTimer <= 0f)
			{
				this.showWeapon();
			}
		}
		this.inputLock.Lock(this.slashTime);
		if (this.animRoot)
		{
			this.mesh = this.weaponModel.GetComponent<MeshRenderer>();
		}
		if (this.windupTimer >= 1f)
		{
			this.windupTimer = 1f;
			this.Release();
		}
	}

	public override bool IsCharging()
	{
		return this.chargeHeld;
	}

	private void showWeapon()
	{
		if (this.swordSlash)
		{
			this.swordSlash.Hide();
		}
	}

	public override bool Attack(bool bypassInputLock = false, bool playSound = true)
	{
		if (this.control.GetStamina() <= 0f || (!bypassInputLock && this.inputLock.Locked(this)))
		{
			return false;
		}
		// Returns true only when it starts a windup; a second press during a windup is refused.
		if (!this.doWindup)
		{
			this.doWindup = true;
			this.windupTimer = 0f;
			this.clearBuffer();
			return true;
		}
		return false;
	}

	private void Release()
	{
		base.Attack(true, true);
		this.doWindup = false;
		this.chargeHeld = false;
		// swingImpact runs when FixedUpdate has counted this down to zero, two steps after the
		// base Attack.
		this.impactTimer = 2;
	}

	protected virtual void swingImpact()
	{
	}

	public override void Cancel()
	{
		base.Cancel();
		this.chargeHeld = false;
		this.doWindup = false;
		this.windupTimer = 0f;
		this.clearBuffer();
	}
}
