/*
 * Keeps the umbrella model's open and closed animation in step with a charge weapon: charging and
 * a successful attack close it, finishing a slash or drawing the weapon opens it, and holstering
 * closes it. The state lives in the static Weapon_Umbrella.open, shared with Weapon_Umbrella.
 */
using UnityEngine;

public class ChargeWeapon_Umbrella : _ChargeWeapon {

	private Animator anim;

	public override void Initialise (WeaponControl wc)
	{
		base.Initialise (wc);
		anim = GetComponentInChildren<Animator>();
	}

	public override void Charge ()
	{
		base.Charge ();
		SetUmbrellaOpen(false);
	}

	public override bool Attack(bool bypassInputLock = false, bool playSound = true)
	{
		bool attacked = base.Attack(bypassInputLock, playSound);
		if(attacked){
			SetUmbrellaOpen(false);
		}
		return attacked;
	}

	protected override void finishSlash ()
	{
		base.finishSlash ();
		SetUmbrellaOpen(true);
	}

	private void SetUmbrellaOpen(bool op){
		
		// A trigger fires only when the shared flag actually changes, so repeated calls with the
		// same value leave the animator alone.
		if(op){
			if(!Weapon_Umbrella.open){
				anim.SetTrigger("open");
			}
		}else{
			if(Weapon_Umbrella.open){
				anim.SetTrigger("close");
			}
		}

		Weapon_Umbrella.open = op;
	}

	public override void SetHolstered(bool value)
	{
		base.SetHolstered(value);
		SetUmbrellaOpen(!value);
	}

}
