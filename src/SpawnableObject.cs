/*
 * Plays a dissolve-in when Spawn is called: renderers switch to the spawn material,
 * _DissolveAmount follows spawnCurve over spawnTime, then the original shared materials return.
 * Spawn also initialises a DamageableCharacter's meshes and widens a RangedActivationCheck to 500.
 */
using UnityEngine;

public class SpawnableObject : MonoBehaviour {
	public Color color;
	public Renderer[] mesh;
	Material[] baseMaterial;
	public Material spawnMaterial;
	public float spawnTime;
	public AnimationCurve spawnCurve;
	float flashTimer;
	float maxFlashTime;
	bool initialisedMeshes;

    public void Spawn() {
		DamageableCharacter d=GetComponent<DamageableCharacter>();
		if(d) {
			d.initMeshes();
		}
		initMeshes();
		flash(spawnTime);
		RangedActivationCheck r=GetComponent<RangedActivationCheck>();
		if(r) {
			r.activationRange=500f;
		}
	}

	void initMeshes() {
		// Originals are captured only once, before the first flash replaces them, so later spawns
		// restore the base material.
		if(!initialisedMeshes) {
			initialisedMeshes=true;
			baseMaterial=new Material[mesh.Length];
			for(int j=0; j<mesh.Length; j++) {
				if(mesh[j]!=null) {
					baseMaterial[j]=mesh[j].sharedMaterial;
				}
			}
		}
	}

	void flash(float time) {
		if(mesh!=null) {
			for(int j=0; j<mesh.Length; j++) {
				if(mesh[j]) {
					mesh[j].material=spawnMaterial;
					mesh[j].material.SetFloat("_DissolveAmount", 1f);
				}
			}
		}
		maxFlashTime=flashTimer=time;
	}

	void Update() {
		if(flashTimer>0f) {
			flashTimer-=Time.deltaTime;
			for(int j=0; j<mesh.Length; j++) {
				if(mesh[j]) {
					mesh[j].material.SetFloat(
						"_DissolveAmount", 
						spawnCurve.Evaluate(1f-(flashTimer/maxFlashTime))
					);
				}
			}
			if(flashTimer<=0f) {
				for(int i=0; i<mesh.Length; i++) {
					if(mesh[i]) {
						mesh[i].material=baseMaterial[i];
					}
				}
			}
		}
	}
}
