/*
 * Releases the held bomb. Below the charge threshold the bomb is destroyed. Otherwise it is
 * detached, shot along the aim direction, charge is used, and the bomb is tracked, while the throw
 * animation flag stays on until holdCooldown runs out.
 */
using UnityEngine;

public class ArrowBomb : _ArrowPower {
	
	protected override void shootArrow ()
	{
		if(arrowInstance){
			if(this.charge < minChargeThreshHold){
				Destroy(arrowInstance.gameObject);
			}else{

				holdCooldown = 0.5f;

				SoundEngine.Event(wwiseRelease, gameObject);
				ParticleSystem ps = GetComponentInChildren<ParticleSystem>();
				if(ps){
					ps.Stop();
					ParticleSystem.MainModule m = ps.main;
					m.simulationSpeed = 10;
				}
				arrowInstance.transform.SetParent(null);
				// Floors charge at 0.5 before shooting, so a charge of 0.3 is treated as 0.5 from
				// here on.
				if(charge < 0.5f){
					charge = 0.5f;
				}
				arrowInstance.Shoot(direction, 1);
                // Runs after Shoot so it wins over the hand position: one unit up from the
                // thrower, plus one physics step along direction.
                arrowInstance.transform.position = transform.position + Vector3.up + direction*arrowInstance.shootSpeed*Time.fixedDeltaTime;
				useCharge();

                animator.SetBool("throwbomb",true);
                
                trackArrow = arrowInstance.transform;
                trackArrowPos = trackArrow.position;
                trackTween = 0.6f;
			}
			
			arrowInstance = null;
		}
	}

    protected override void Update ()
    {
        base.Update ();
        // Clears throwbomb once holdCooldown, which is set to 0.5 on each throw, is at or below
        // zero.
        if(holdCooldown <= 0){
            animator.SetBool("throwbomb",false);
        }
    }
	
	protected override void lockArrowToHand ()
	{
		if(arrowInstance && leftHandTransform){
			arrowInstance.transform.position = leftHandTransform.position;
		}
	}

}
