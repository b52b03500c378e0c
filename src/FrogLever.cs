/*
 * A lever that, when triggered, plays its push animation, pauses player input and pins the player
 * to playerAnchor for unlockTime seconds. It then unlocks its BaseKey and resumes input. A lever
 * whose key is already unlocked starts in the Opened state and loses its button prompt area.
 */
using UnityEngine;

public class FrogLever : ButtonTarget
{
	public Transform playerAnchor;
	public float unlockTime;
	BaseKey key;
	Animator anim;
	float unlocking;
	ButtonPromptArea buttonArea;
	private void OnEnable()
	{
		// key is null until Start runs, so the first enable skips this and Start handles the
		// opened state.
		if(key != null)
		{
			if(key.IsUnlocked())
			{
				anim.Play("Opened");
				triggered = true;
			}
		}
        
	}
    private void Start()
    {
		key = GetComponent<BaseKey>();
		anim = GetComponent<Animator>();

		SkinnedMeshRenderer[] meshes = GetComponentsInChildren<SkinnedMeshRenderer>();
		// Fixed bounds, 15 units wide and centred on the local origin, replace the computed bounds
		// of the skinned meshes.
		Bounds staticBounds = new Bounds(Vector3.zero, Vector3.one * 15);

		for(int i =0 ; i < meshes.Length; i++)
		{
			meshes[i].localBounds = staticBounds;
		}

		if (key.IsUnlocked())
		{
			anim.Play("Opened");
			triggered = true;
			buttonArea = GetComponentInChildren<ButtonPromptArea>();
			if(buttonArea)
			{
				Debug.Log("Remove Button area");
				Destroy(buttonArea.gameObject);
			}
		}
	}
    public override void Trigger()
    {
        base.Trigger();
		anim.SetTrigger("pushlever");
		
		PlayerGlobal.instance.PlayAnimTrigger("pushlever");
		PlayerGlobal.instance.PauseInput_Cutscene();
		PlayerGlobal.instance.transform.position = playerAnchor.position;
		PlayerGlobal.instance.transform.rotation = playerAnchor.rotation;
		unlocking = unlockTime;
		
		SoundEngine.Event("FrogLeverInteract", gameObject);
	}

    private void Update()
    {
        if(unlocking > 0.0f)
        {
			PlayerGlobal.instance.transform.position = playerAnchor.position;
			PlayerGlobal.instance.transform.rotation = playerAnchor.rotation;
			unlocking -= Time.deltaTime;
			if(unlocking <= 0.0f)
			{
				key.Unlock();
				PlayerGlobal.instance.UnPauseInput_Cutscene();
			}
		}
    }

    public void Anim_StartMove()
    {
		SoundEngine.Event("FrogLeverPush", gameObject);
	}
}
