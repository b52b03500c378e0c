/*
 * A lock that opens a vault door through animator triggers, with a separate trigger for forced
 * opening. An animation event calls Anim_PopWheel, which throws the wheel off with physics, shakes
 * the screen and plays particles.
 */
using UnityEngine;

public class VaultDoor : BaseLock
{
    Animator anim;
    public Rigidbody wheelObj;
    public ParticleSystem particles;
    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        anim = GetComponent<Animator>();
        anim.keepAnimatorControllerStateOnDisable = true;
    }

    protected override void forceOpen()
    {
        base.forceOpen();
        Debug.Log("VAULT: Force open");
        anim.SetTrigger("force_open");
    }

    protected override void doUnlock()
    {
        base.doUnlock();
        anim.SetTrigger("open");
        Debug.Log("VAULT: Do open");
        SoundEngine.Event("VaultDoor", gameObject);
    }

    public void Anim_PopWheel()
    {
        wheelObj.isKinematic = false;
        wheelObj.velocity = new Vector3(5, 2, 0);
        wheelObj.transform.SetParent(transform);
        ScreenShake.Shake(10, 10, 15, null);
        particles.Play();
    }
}
