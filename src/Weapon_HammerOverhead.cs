/*
 * Hammer roll attack. It holds the animator's roll_slash float at 1 while the attack runs, shakes
 * the screen when the animation starts and spawns a particle prefab on each collision check.
 * Direction updates are disabled so the swing can spin, and roll_slash is reset on finish, buffer
 * clear and destroy.
 */
using UnityEngine;

public class Weapon_HammerOverhead : Weapon_Sword {

	public GameObject particles;

	private void Start() {
		attackName = "RollAttack";
	}

	private void OnDestroy() {
		ClearBuffer();
	}

	protected override void startPlayerAnimation ()
	{
		animRoot.SetFloat("roll_slash", 1);
		animRoot.SetBool("full_charge", false);
		ScreenShake.ShakeXY(4,12,8);
	}

	protected override void finishSlash ()
	{
		base.finishSlash();
		animRoot.SetFloat("roll_slash", 0);
	}

	public override bool Attack(bool bypassInputLock = false, bool playSound = true)
	{
		// roll_slash is set before base.Attack and stays at 1 even if the attack is refused, until
		// a finish or buffer clear resets it.
		animRoot.SetFloat("roll_slash", 1);
		bool didAttack = base.Attack(bypassInputLock,playSound);
		if(didAttack){
			Debug.Log("ROLLING SLASH TRIGGERED");
			SoundEngine.Event("RollAttackCharge", gameObject);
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
			Instantiate(particles, transform.position, transform.rotation);
		}
	}
}
