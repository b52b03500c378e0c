/*
 * Bomb projectile that spawns an explosion prefab on impact, unless the bomb was swallowed by a
 * frog boss that was sucking. The explosion is marked as a player bomb and cannot hurt the player
 * once the bombs upgrade is owned. Its damage is scaled by the enchant and magic modifiers.
 */
using UnityEngine;

public class BombArrow : ArrowBullet
{
    private bool frogImpact;

	protected override void createSpark(Vector3 pos, Vector3 n, bool scorch = false){
		if(!frogImpact && impactPrefab){
			Debug.Log("Explode IMPACT");
			// Points the prefab along the surface normal, then tilts it 90 degrees about X.
			GameObject o = GameObject.Instantiate(impactPrefab,pos,Quaternion.LookRotation(n)*Quaternion.Euler(90,0,0));
			Explosion e = o.GetComponent<Explosion>();

			if(e){
				e.playerBomb = true;
				if(WeaponSwitcher.instance && WeaponSwitcher.instance.IsUpgraded("bombs")){
					e.SetCanDamagePlayer(false);
				}
				float modifier = 1.0f;
				if(EnchantController.instance){
					modifier = EnchantController.instance.BombDamageModifier(1.0f);
				}

				// Example: a bomb modifier of 1.2 and a magic modifier of 1.5 turn damage 10 into
				// 18.
				e.damage *= (modifier)*Inventory.GetMagicDamageModifier();
			}
		}
	}

    protected override bool handleWeirdCollision(Collision col)
    {
        hitWall(col);
        return false;
    }

    protected override void checkSpecialCollision (Collision col)
    {
        DamageDiversion dd = col.collider.gameObject.GetComponent<DamageDiversion>();
        if(dd != null && dd.target != null){
            FatFrogBoss ff = dd.target.gameObject.GetComponent<FatFrogBoss>();
            if(ff && ff.IsSucking()){
                Debug.Log("FROG IMPACT");
                frogImpact = true;
                ff.SuckUpBomb();
            }
        }
    }
}
