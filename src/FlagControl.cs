using UnityEngine;

public class FlagControl : WindObject
{
    [Range(0f, 10f)]
    public float windNoise = 1f;

    Animator anim;

	void Start () {
        anim = GetComponent<Animator>();

        if (anim == null)
        {
            anim = GetComponentInChildren<Animator>();
        }

        //Set the flag random offset, so they don't all sink at the same pace.
        anim.SetFloat("offset", Random.Range(0f, 1.6f));
    }
	
	protected override void Update () {
        base.Update();

        anim.SetLayerWeight(3, 1f - useWindStrength);
        anim.SetFloat("noise", windNoise * Random.Range(0.8f, 1.2f));
    }
}
