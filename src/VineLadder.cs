/*
 * Makes a vine ladder that carries the player when hit. A hit while unlocked and idle triggers its
 * animation. If the player was close enough, it also pauses input and camera Y tracking and pins
 * the player to moveBone plus offset every LateUpdate. Animation events end the move: EndWhip
 * releases the player with a backward movement push, and EndAnimation clears moving so the ladder
 * can be hit again. An optional BaseLock on the same object holds the Locked animation until its
 * keys are unlocked, which is checked every LateUpdate.
 */
using UnityEngine;


public class VineLadder : Damageable
{
    public Transform moveBone;
    public Vector3 offset;

    Animator anim;

    PlayerMovementControl move;

    CapsuleCollider[] colliderChain;

    bool movePlayer;

    float endTimer;
    bool moving;

    BaseLock theLock;
    bool locked;

    protected override void Start()
    {
        base.Start();
        anim = GetComponent<Animator>();
        move = PlayerGlobal.instance.GetComponent<PlayerMovementControl>();
        colliderChain = GetComponentsInChildren<CapsuleCollider>();
        // The chain capsules become triggers, so the player passes through them.
        setCollidable(false);
        theLock = GetComponent<BaseLock>();
        if(isLocked())
        {
            locked = true;
            anim.SetBool("locked", true);
            anim.Play("Locked");
        }
    }

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1)
    {
        if (!locked &&!moving)
        {
            float dist = Vector3.Distance(PlayerGlobal.instance.transform.position, originPos);
            // Example: a standard hit from 5.5 units away does not carry the player, but a whip
            // from the same distance does, because the whip threshold is 6.
            movePlayer = dist < 5;
            if(type == DamageType.Whip)
            {
                if(dist < 6)
                    movePlayer = true;
            }
            setCollidable(false);

            anim.SetTrigger("trigger");

            SoundEngine.Event("VineLadderInteract", gameObject);
            if (movePlayer)
            {
                // EndWhip restores both the input and the camera tracking.
                PlayerGlobal.instance.PauseInput();
                CameraMovementControl.instance.StopCamYTracking();
            }
            Debug.Log("MovePlayer: " + movePlayer + " hitDist: " + dist );

            // Gives a brief invulnerability that this class's FixedUpdate counts down.
            SetInvul(0.1f);
            moving = true;
        } 
        // The hit is reported as received even when a lock or a climb in progress ignores it.
        return true;
        
    }

    private void LateUpdate()
    {
        // LateUpdate runs after animation, so pinning to the bone uses this frame's animated pose.
        if (moving && movePlayer)
        {
            PlayerGlobal.instance.transform.position = moveBone.position + offset;
        }
        // After EndWhip, this 0.5 s timer runs out and sets the capsules back to triggers.
        if (endTimer >0)
        {
            endTimer -= Time.deltaTime;
            if(endTimer <= 0)
            {
                setCollidable(false);
            }

        }

        if(!isLocked())
        {
            // The locked flag makes the activate sound play only on the frame the lock opens.
            if (locked)
            {
                locked = false;
                Debug.Log("Locked!: " + theLock.name);
               SoundEngine.Event("VineLadderActivate", gameObject);
            }
            anim.SetBool("locked", false);
        }

        if(isLocked())
        {
            locked = true;
            anim.SetBool("locked", true);
        }
    }

    public void EndWhip()
    {
        movePlayer = false;
        PlayerGlobal.instance.UnPauseInput();
        CameraMovementControl.instance.StartCamYTracking();
        // Pushes the player toward the ladder's back side, opposite its forward.
        move.TakeMovementInput(-transform.forward, 1);
        endTimer = 0.5f;
    }

    public void EndAnimation()
    {
        moving = false;
    }

    void setCollidable(bool value)
    {
        for(int i = 0; i < colliderChain.Length; i++)
        {
            colliderChain[i].isTrigger = !value;
        }
    }

    bool isLocked()
    {
        // With no BaseLock on the object, the ladder never counts as locked.
        return theLock && !theLock.KeysAreUnlocked();
    }

    private void FixedUpdate()
    {
        if (invulTimer >0)
        {
            invulTimer -= Time.fixedDeltaTime;
        }
    }
}
