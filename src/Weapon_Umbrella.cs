/*
 * Umbrella attack that closes the umbrella model on a successful attack or holster, and opens it
 * again when the slash ends or the weapon is drawn. The state is the static open field, shared
 * with ChargeWeapon_Umbrella; Initialise resets it to true.
 */
using UnityEngine;

public class Weapon_Umbrella : _Weapon {

	private Animator anim;
	public static bool open = true;

	public override void Initialise (WeaponControl wc)
	{
		base.Initialise (wc);
		open = true;
		anim = GetComponentInChildren<Animator>();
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
		
		if(op){
			// Triggers fire only on a real change, so the animator never gets two opens or two
			// closes in a row from here.
			if(!open){
				anim.SetTrigger("open");
			}
		}else{
			if(open){
				anim.SetTrigger("close");
			}
		}

		open = op;
	}

	public override void SetHolstered(bool value)
	{
		base.SetHolstered(value);
		Debug.Log("Set Umbrella open: "+(!value).ToString());
		SetUmbrellaOpen(!value);
	}

}
