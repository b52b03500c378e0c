/*
 * Fires an Animator trigger a set delay after Trigger is called, counting in unscaled time so it
 * still runs when timeScale is zero; with player set, the player's animator is used.
 */
using UnityEngine;

public class DelayedAnimation : MonoBehaviour {
	
	public float delay;
	public bool player;
	public Animator animator;
	private string animName;
	private float timer;

	public void Trigger(string str)
	{
		if(player)
		{
			animator = PlayerGlobal.instance.GetComponentInChildren<Animator>();
		}
		timer = delay;
		animName = str;
	}

	private void Update()
	{
		if(timer > 0)
		{
			timer -= Time.unscaledDeltaTime;
			if(timer <= 0)
			{
				animator.SetTrigger(animName);
			}
		}
	}
}
