/*
 * Hammer swing that forwards heavy enchant effects to its weapon enchant when one is set.
 */
using UnityEngine;

public class Weapon_HammerSwing : _Weapon {
	public override void HeavyEnchantEffect (Vector3 p, float d, float r)
	{
		if(weaponEnchant){
			weaponEnchant.ActiveHeavyAbility(p, d, r);
		}
	}
}
