/*
 * Sword roll attack. When its animation starts it raises the animator's roll_slash float and a
 * rollingActive flag, which IsActive reports, and it clears both when the slash finishes. A
 * successful attack also plays the charge sound and locks input for slashTime. Each collision
 * check spawns the particle prefab with its glow tinted from the weapon colour.
 */
using UnityEngine;

public class Weapon_SwordOverhead : Weapon_Sword {

	public GameObject particles;

	private bool rollingActive;

	private void Start() {
		attackName = "RollAttack";
	}

	protected override void startPlayerAnimation ()
	{
		rollingActive = true;
		animRoot.SetFloat("roll_slash", 1);
		animRoot.SetBool("full_charge", false);
		ScreenShake.ShakeXY(2,4,6);
	}

	protected override void finishSlash ()
	{
		base.finishSlash();
		animRoot.SetFloat("roll_slash", 0);
		rollingActive = false;
	}

	public override bool IsActive ()
	{
		// True only between startPlayerAnimation and finishSlash, which WeaponControl reads as the
		// roll attack's active frames.
		return rollingActive;
	}

	public override bool Attack(bool bypassInputLock = false, bool playSound = true)
	{
		bool didAttack = base.Attack(bypassInputLock,playSound);
		// Set after base.Attack, and even when the attack was refused.
		animRoot.SetFloat("roll_slash", 1);
		if(didAttack){
			Debug.Log("ROLLING SLASH TRIGGERED");
			SoundEngine.Event("RollAttackCharge", gameObject);
			inputLock.Lock(slashTime);
		}
		return didAttack;
	}

	public override void ClearBuffer ()
	{
		base.ClearBuffer ();
		animRoot.SetFloat("roll_slash", 0);
	}

	protected override void updateDirectionVector ()
	{
		// nothing hows here so it can spin!
	}

	protected override void checkCollisions ()
	{
		base.checkCollisions ();
		if(particles){
			GameObject g = Instantiate(particles, transform.position, transform.rotation);
			ParticleSystemRenderer[] renderers = g.GetComponentsInChildren<ParticleSystemRenderer>();
			for(int i = 0; i < renderers.Length; i++){
				// Only the first renderer named GlowBits is recoloured, with its emission set to
				// twice the weapon colour.
				if(renderers[i].name == "GlowBits"){
					renderers[i].material.SetColor("_EmissionColor", color*2);
					break;
				}
			}
		}
	}
}
