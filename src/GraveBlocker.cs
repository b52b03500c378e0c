/*
 * A gravestone shield raised by the boss: it rises from 3 units below ground, and any hit replaces
 * it with a broken version whose rigidbodies fly away from the hit origin.
 */
using UnityEngine;

public class GraveBlocker : Damageable
{
	public GameObject broken;
	MeshRenderer graveMesh;
	Material theMat;
	float spawnTimer = 0F;
	float deathTimer = 0F;
	Vector3 pos;
	AI_Gravedigger master;

    protected override void Start(){
		base.Start();
		graveMesh = GetComponentInChildren<MeshRenderer>();
		theMat = graveMesh.material;
	}
	public void SetMaster(AI_Gravedigger m){
		master = m;
	}
	protected virtual void Update(){
		if(deathTimer > 0F){
			deathTimer -= Time.deltaTime;
			if(deathTimer <= 0.7F){
				Destroy(gameObject);
			}
		}
		if(spawnTimer < 1F){
			// Eases toward 1 by six times the remaining gap per second. For example, one
			// 1/60-second frame takes it from 0 to 0.1, lifting the mesh from -3 to -2.7.
			spawnTimer += (1F - spawnTimer)*Time.deltaTime * 6F;
			pos.y = (1.0F-spawnTimer) * -3F;
			graveMesh.transform.localPosition = pos;
		}		
	}

	/// <summary>
	/// Any damage amount breaks the grave. The broken copy is moved to the grave's parent before
	/// Destroy so it survives, and it is registered as boss junk.
	/// </summary>
	public override bool ReceiveDamage (float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1) {
		base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce);
		broken.transform.SetParent(transform.parent);
		broken.SetActive(true);
		if(master){
			master.AddJunk(broken);
		}
		Vector3 dir = transform.position - originPos;
		dir.Normalize();
		Rigidbody[] rigs = broken.GetComponentsInChildren<Rigidbody>();
		for(int i=0; i< rigs.Length; i++){
			// Each piece gets a speed of 10 to 20 units per second away from the damage origin.
			rigs[i].velocity = dir * Random.Range(0.5F, 1F) * 20F;
		}
		SoundEngine.Event("GravediggerGraveBreak", transform.gameObject);
		Destroy(gameObject);
		return true;
	}
}
