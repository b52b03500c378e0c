/*
 * A HitKey whose hits, except Laser damage, unlock the key only briefly. FixedUpdate relocks it
 * 0.1 seconds later, and a hit while the key is active relocks it at once.
 */
using UnityEngine;

public class HitKeyInstant : HitKey {
	
	float timer;
	
	public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1f){
	
		if(!IsInvul() && type != DamageType.Laser)
		{
			if(!key.active)		//Unlock the switch
			{
				ScreenShake.ShakeXY(8f, 8f, 12, 0f);
				SoundEngine.Event("ButtonActivate", gameObject);
				key.Unlock();
				visualUnlock();
				
				timer = 0.1f;
			}
			else				//Re-Lock the switch.
			{
				ScreenShake.ShakeXY(8f, 8f, 12, 0f);
				key.Lock();
				SoundEngine.Event("ButtonActivate", gameObject);
				Lock();
			}
			return true;
		}

		return false;
	}
	
	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		
		if(timer > 0f)
		{
			timer -= Time.fixedDeltaTime;
			// timer is set only on unlock, so this relock fires once per activating hit.
			if(timer <= 0)
				Lock();
		}
	}
	
	protected override void Update()
	{
		base.Update();

		if(invulTimer > 0f)
			invulTimer -= Time.deltaTime;
	}

}
