/*
 * Attack that refills arrow energy: a swing is allowed only while the arrow energy bar exists and
 * is not full, and each successful one adds one charge.
 */
using UnityEngine;

public class Weapon_Reloader : _Weapon {

	private int disabletimer = 0;

	public override bool Attack(bool bypassInputLock = false, bool playSound = true)
	{
		if(UIArrowEnergyBar.instance && !UIArrowEnergyBar.instance.HasMaxCharge() && base.Attack(bypassInputLock,playSound)){
			addArrowCharge(1);
			disabletimer = 2;
			return true;
		}
		return false;
	}

	protected override void finishSlash ()
	{
		base.finishSlash();
	}

	protected override void FixedUpdate ()
	{
		base.FixedUpdate();
		//WARNING TIMING -> ASSUMES THE ANIMATION IS RUN EVERY PHYSICS FRAME
		if(animRoot && animRoot.GetBool("slash") && disabletimer > 0){
			disabletimer--;
			if(disabletimer <= 0){
				animRoot.SetBool("slash", false);
			}
		}
	}

	public override void Initialise (WeaponControl wc)
	{
		base.Initialise (wc);
	}

	private void OnDestroy() {
	}
}
