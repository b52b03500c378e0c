using UnityEngine;

public class GravediggerCorpse : MonoBehaviour
{
	SkinnedMeshRenderer[] mesh;
	public float maxTime;
    // Start is called before the first frame update
    void Start()
    {
        mesh = GetComponentsInChildren<SkinnedMeshRenderer>();
    }

    public ParticleSystem particleSys;
    float tween = 0;
    bool done = false;
    public void Trigger(){
    	if(!done){
    		SoundEngine.Event("GravediggerDissolve", transform.gameObject);
    		done = true;
    		if(particleSys){
    			particleSys.Play();
    		}
    	}
    }
	// Update is called once per frame
	void Update()
	{
		if(done){
			tween += Time.deltaTime/maxTime;
			for(int i=0;i<mesh.Length; i++){
				mesh[i].material.SetFloat("_SliceAmount", tween);
			}
		}
	}
}
