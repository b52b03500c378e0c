/*
 * Runs a biting plant enemy that tracks the player with look-at IK and starts a bite when it sees
 * the player within attackDist. Animation events sequence the bite. startAttack enables easing the
 * yaw toward the player; StartDamage freezes the turn and opens a per-frame hit check; BiteDamage
 * does a last check and closes it; EndBite clears attacking so another bite can start. OnDeath
 * sets the local alive flag, and after that Update only advances the _Decay fade.
 */
using UnityEngine;

public class AI_Plant : AI_Brain
{
    public Transform weaponHitbox;

    public float rotationTime = 1;
    public float attackDist = 8;

    /// <summary>
    /// attacking stays true from startAttack until the animation calls EndBite, which prevents
    /// overlapping bites.
    /// </summary>
    bool attacking;
    bool endAim;

    float angle;
    
    /// <summary>
    /// Death state kept by this class. OnDeath tests it so the death sound, trigger and collider
    /// shutdown happen only once.
    /// </summary>
    bool alive = true;
    /// <summary>
    /// Turning is allowed from startAttack until StartDamage. EndBite turns it back on, so the
    /// plant keeps facing the player between bites.
    /// </summary>
    bool rotate;

    AILookAtIK ikLook;
    Material material;

    MaterialPropertyBlock _propBlock;
    SkinnedMeshRenderer[] meshes;

    float accel;

    bool damaging;
    float decay;

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        _propBlock = new MaterialPropertyBlock();

        ikLook = GetComponent<AILookAtIK>();
        angle = transform.rotation.eulerAngles.y;

        meshes = GetComponentsInChildren<SkinnedMeshRenderer>();
    }

        // Update is called once per frame
        void Update()
    {
        if (!PlayerGlobal.instance)
        {
            return;
        }
        if (alive)
        {
            Vector3 dirToPlayer = PlayerGlobal.instance.transform.position - transform.position;

            // The IK look target follows the player on every living frame, whatever the attack
            // state.
            ikLook.LookAt(PlayerGlobal.instance.transform.position);

            // Distance is measured in full 3D, so the height difference counts toward attackDist.
            if(!attacking && CanSeePlayer(false) && dirToPlayer.magnitude < attackDist)
            {
                startAttack();
            }

            // The sweep runs on every frame the damage window is open, so the player can be hit on
            // several frames of one bite.
            if(damaging)
            {
                checkHitPlayer();
            }

            if(rotate)
            {
                dirToPlayer.Normalize();

                if(accel < 1)
                {
                    // Example: the multiplier grows by deltaTime / 0.5, reaching about 1 after
                    // half a second. startAttack resets it for each bite.
                    accel += Time.deltaTime / 0.5f;
                }
                float targetAngle = Mathf.Atan2(dirToPlayer.x, dirToPlayer.z) * Mathf.Rad2Deg;
                // This is an exponential ease toward the target yaw. The remaining gap shrinks by
                // deltaTime / rotationTime * accel each frame.
                angle = Mathf.LerpAngle(angle, targetAngle, Time.deltaTime / rotationTime * accel);

                transform.rotation = Quaternion.Euler(0, angle, 0);
            }
        }
        else
        {
            updateDead();
        }
    }
    
    void startAttack()
    {
        // The guard also covers callers that skip the attacking check made in Update.
        if(!attacking)
        {
            SoundEngine.Event("BitePlantCharge", gameObject);


            rotate = true;
            accel = 0;
            anim.SetTrigger("bite");
            attacking = true;
            endAim = false;

        }
    }

    public void EndBite()
    {
        attacking = false;
        rotate = true;
    }

    public void StartDamage()
    {
        // Freezing rotation when the damage window opens locks the direction of the bite.
        rotate = false;
        damaging = true;
        SoundEngine.Event("BitePlantBite", gameObject);

    }

    public void BiteDamage()
    {
        endAim = true;
        // One final sweep is done, then the window closes, so even a clip without StartDamage
        // deals one check.
        checkHitPlayer();
        damaging = false;

    }

    public void OnDeath()
    {
        if (alive)
        {
            SoundEngine.Event("BitePlantDie");

            alive = false;
            anim.SetTrigger("die");
            // Turning off every child collider keeps the corpse from blocking movement or being
            // found by physics queries.
            Collider[] cols = GetComponentsInChildren<Collider>();
            foreach (Collider c in cols)
            {
                c.enabled = false;
            }
        }
    }

    void checkHitPlayer()
    {
        // Sweeps a sphere of radius 1.5 just 0.2 units forward from the hitbox and damages each
        // Player-tagged collider that has a Damageable.
        RaycastHit[] hits = Physics.SphereCastAll(weaponHitbox.position, 1.5f, transform.forward, 0.2f);
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider.CompareTag("Player"))
            {
                Damageable dam = hits[i].collider.gameObject.GetComponent<Damageable>();
                if (dam)
                {
                    dam.ReceiveDamage(1, 0.5f, transform.position, weaponHitbox.position, Damageable.DamageType.Standard, 2.0f);
                }
            }
        }
    }

    void updateDead()
    {
        if(decay < 2)
        {
            // Example: at 1.2 seconds per unit, decay reaches 2 after about 2.4 seconds, then
            // writes stop.
            decay += Time.deltaTime / 1.2f;
            for (int i = 0; i < meshes.Length; i++)
            {
                meshes[i].GetPropertyBlock(_propBlock);
                _propBlock.SetFloat("_Decay", decay);
                meshes[i].SetPropertyBlock(_propBlock);
            }
        }
    }
}
