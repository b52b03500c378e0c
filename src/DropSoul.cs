/*
 * A soul pickup that sits still until the player is within `minRange`. It then flies from its
 * current spot to one unit above the player along `movementTween` over `timeToMove` seconds. On
 * arrival it plays a sound, stops its particles and grants `soulValue` souls. It then shrinks
 * while pinned to the player and destroys itself.
 */
using UnityEngine;

public class DropSoul : MonoBehaviour {

	public AnimationCurve movementTween;

	public int soulValue = 1;

	bool isMoving;
	public float timeToMove = 1;
	float tween;
	public float minRange = 3;

	ParticleSystem[] particles;

	Vector3 startPos;

	void Start () {
		startPos = transform.position;
		particles = GetComponentsInChildren<ParticleSystem>();
	}

	float destroyTimer;

	void Update () {
		if(destroyTimer > 0){
			// Counts 1 down to 0 at 1/0.4 per second, so the shrink lasts 0.4 seconds and the
			// scale tracks it.
			destroyTimer -= Time.deltaTime/0.4f;
			if(destroyTimer <=0){
				Destroy(gameObject);
			}
			transform.position = PlayerGlobal.instance.transform.position + Vector3.up;
			transform.localScale = new Vector3(destroyTimer,destroyTimer,destroyTimer);
		}else{
			if(isMoving){
				tween += Time.deltaTime/timeToMove;
				transform.position = Vector3.Lerp(startPos,Vector3.up + PlayerGlobal.instance.transform.position,movementTween.Evaluate(tween));
				if(tween >= 1.0f){
					end();
				}
			}else if(PlayerGlobal.instance != null){
				if((transform.position - PlayerGlobal.instance.transform.position).magnitude < minRange){
					moveToPlayer();
				}
			}
		}
	}

	void moveToPlayer(){

		startPos = transform.position;
		isMoving = true;
		SoundEngine.Event("SoulPull",gameObject);
	}

	void end(){
		SoundEngine.Event("SoulCollect",gameObject);
		for(int i = 0; i<particles.Length;i++){
			particles[i].Stop();
		}
		destroyTimer = 1;
		Inventory.GainSoul(soulValue);
	}

}
