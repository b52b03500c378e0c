/*
 * Makes a charged weapon slam the ground. Its impact, called from Release with twice the charge,
 * shakes the screen in proportion to that power. When a prefab and a spawn point are set, it also
 * spawns a slam that deals area damage.
 */
using System;
using UnityEngine;

public class _ChargeWeaponOverhead : _ChargeWeapon
{
	public GameObject slamImpactPrefab;

	public Transform slamImpactPoint;

	private SlamImpact slam;

	/// <summary>
	/// The base version clears full_charge, so it is set again after the base call.
	/// </summary>
	protected override void startPlayerAnimation()
	{
		base.startPlayerAnimation();
		this.animRoot.SetBool("full_charge", true);
	}

	protected override void impact(float power = 1f)
	{
		ScreenShake.ShakeXY(2f, 20f * power, 10);
		if (this.slamImpactPrefab && this.slamImpactPoint)
		{
			GameObject impactObject = UnityEngine.Object.Instantiate<GameObject>(this.slamImpactPrefab, this.slamImpactPoint.position, Quaternion.Euler(-90f, 0f, 0f));
			this.slam = impactObject.GetComponent<SlamImpact>();
			this.slam.AoeDamageCast(this.baseDamage, this.poiseDamage);
			PlayerGlobal.instance.HeavyEnchantEffect(this.slamImpactPoint.position, 1f, 12f);
		}
	}

	/// <summary>
	/// After the charge-and-release sequence, switches the animator to the forced-attack path and
	/// resets the slash ring to unit scale.
	/// </summary>
	public override void ForceSlashInstant()
	{
		base.ForceSlashInstant();
		this.animationControl.SetBool("slash", false);
		this.animationControl.SetBool("forceattack", true);
		if (this.swordSlash)
		{
			this.swordSlash.transform.localScale = new Vector3(1f, 1f, 1f);
		}
	}
}
