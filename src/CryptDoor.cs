/*
 * Door lock that plays its open animation when unlocked. It snaps to "FullyOpen" if it can unlock
 * at Start, or when re-enabled after opening.
 */
using UnityEngine;

public class CryptDoor : DoorLock
{
	bool openedAlready;
	Animator anim;
	protected override void Start()
	{
		base.Start();
		anim = GetComponent<Animator>();
		if(shouldUnlock())
		{
			ForceOpen();
		}
	}

	private void OnEnable()
	{
		if(openedAlready)
		{
			ForceOpen();
		}
	}

	protected override void doUnlock()
	{
		openedAlready = true;
		anim.SetTrigger("open");
		
		SoundEngine.Event("CryptDoorOpen", gameObject);
	}

	public void ForceOpen()
	{
		openedAlready = true;
		anim.Play("FullyOpen");
	}

}
