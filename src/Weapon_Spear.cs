/*
 * Windup spear attack whose hits come from a short sphere cast at the spear tip instead of the
 * base slash check.
 */
using UnityEngine;

public class Weapon_Spear : _Weapon_Windup {

	public Transform spearTip;

	protected override void checkCollisions ()
	{
		Vector3 slashHead = spearTip.position;
		// Sweeps 0.1 units backwards from the tip across every layer, triggers included; the
		// player's own collider and invulnerable targets are skipped.
		RaycastHit[] hits = Physics.SphereCastAll(slashHead, slashRadius, -transform.forward, 0.1f, -1, QueryTriggerInteraction.Collide);
		for(int i = 0; i < hits.Length; i++){
			if(hits[i].collider.gameObject != control.gameObject){
				Damageable d = hits[i].collider.gameObject.GetComponent<Damageable>();
				if(d && !d.IsInvul()){
					hitSomething(slashHead, d, hits [i]);
				}
			}
		}
	}
}
