/*
 * Runs a stationary shooting plant enemy. Once the player is in view and in range, it triggers a
 * shoot animation and eases its yaw toward the player until the animation's Anim_Shoot event fires
 * a projectile. It then waits timeBetweenShots before it can attack again. Update drives the cycle
 * from the attacking and endAim flags, and only the animation events move it forward, so if the
 * clip never raises Anim_Shoot the plant keeps aiming. After death, updateDead ramps a _Decay
 * shader value on every skinned mesh.
 */
using UnityEngine;

public class AI_FirePlant : AI_Brain
{
    public Transform weaponHitbox;

    public GameObject bulletPrefab;

    public float timeBetweenShots;

    public float rotationTime = 1;

    /// <summary>
    /// Together these two flags give three phases: idle (both false), aiming (only attacking true)
    /// and cooldown (both true).
    /// </summary>
    bool attacking;
    bool endAim;

    /// <summary>
    /// Current yaw in degrees, stored separately so LerpAngle can ease from it each frame.
    /// </summary>
    float angle;
    /// <summary>
    /// Turn-speed multiplier that ramps from 0 toward 1 during aiming, so the turn starts slowly.
    /// It is reset to 0 when the cooldown ends.
    /// </summary>
    float accel;

    /// <summary>
    /// Counts up after death and stops being advanced once it reaches 2.
    /// </summary>
    float decay;

    SkinnedMeshRenderer[] meshes;
    MaterialPropertyBlock _propBlock;

    protected override void Start()
    {
        base.Start();

        anim = GetComponent<Animator>();
        _propBlock = new MaterialPropertyBlock();
        meshes = GetComponentsInChildren<SkinnedMeshRenderer>();
        // Seeding from the placed rotation keeps the first aim frame from snapping the yaw to 0.
        angle = transform.rotation.eulerAngles.y;
    }

    // Update is called once per frame
    void Update()
    {
        // With no player there is nothing to target, so the whole update is skipped, death decay
        // included.
        if(!PlayerGlobal.instance)
        {
            return;
        }
        if(IsAlive())
        {
            Vector3 dirToPlayer = PlayerGlobal.instance.transform.position - transform.position;

            if(attacking)
            {
                if(!endAim)
                {
                    dirToPlayer.Normalize();

                    if(accel < 1)
                    {
                        // Example: at 60 fps each frame adds about 0.033, so accel passes 1 after
                        // about 30 frames. It can overshoot 1 slightly because the check comes
                        // before the add.
                        accel += Time.deltaTime / 0.5f;
                    }
                    // Atan2(x, z) gives the yaw about the Y axis with 0 along +Z, matching the
                    // transform's forward. The height difference is ignored.
                    float targetAngle = Mathf.Atan2(dirToPlayer.x, dirToPlayer.z) * Mathf.Rad2Deg;
                    // The fraction is deltaTime / rotationTime * accel. With rotationTime 1 and
                    // full accel at 60 fps, about 1.7% of the remaining gap closes each frame,
                    // which gives an exponential approach rather than a fixed turn speed.
                    angle = Mathf.LerpAngle(angle, targetAngle, Time.deltaTime / rotationTime * accel);

                    transform.rotation = Quaternion.Euler(0, angle, 0);
                    // Holding the timer at 0 while aiming makes the cooldown start counting only
                    // from the frame Anim_Shoot sets endAim.
                    stateTimer = 0;
                }
                else
                {
                    // Once the cooldown elapses, clearing both flags returns control to the idle
                    // branch, which can start the next attack.
                    if (stateTimer < timeBetweenShots)
                    {
                        stateTimer += Time.deltaTime;
                    }
                    else
                    {
                        attacking = false;
                        endAim = false;
                        accel = 0;
                    }
                }
               

            }
            else
            {
                if(CanSeePlayer(fov) && dirToPlayer.magnitude < GetVisionDistance())
                {
                    startAttack();
                }

            }
        }
        else
        {
            updateDead();
        }

    }

    void startAttack()
    {
        // accel is not reset here; it relies on the reset at the end of the previous cooldown, or
        // on its default of 0 for the first attack.
        anim.SetTrigger("shoot");
        attacking = true;
        endAim = false;
    }

    public void OnDeath()
    {
        anim.SetTrigger("die");
        // Turning off every child collider keeps the corpse from blocking movement or being found
        // by physics queries.
        Collider[] cols = GetComponentsInChildren<Collider>();
        foreach (Collider c in cols)
        {
            c.enabled = false;
        }
    }

    void checkHitPlayer()
    {
        // Sweeps a sphere of radius 1.5 just 0.2 units forward from the hitbox and damages each
        // Player-tagged collider that has a Damageable.
        RaycastHit[] hits = Physics.SphereCastAll(weaponHitbox.position, 1.5f, transform.forward, 0.2f);
        for (int i = 0; i < hits.Length; i ++)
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

    public void Anim_Charge()
    {
        SoundEngine.Event("FirePlantCharge", gameObject);

    }

    public void Anim_Shoot()
    {
        // Setting endAim stops the rotation from the next Update onward and starts the cooldown.
        endAim = true;

        // The projectile spawns half a unit below the hitbox and one unit ahead along the plant's
        // current facing.
        GameObject projectile = Instantiate(bulletPrefab, weaponHitbox.position - Vector3.up * 0.5f + transform.forward, Quaternion.identity);
        Bullet bullet = projectile.GetComponent<Bullet>();

        SoundEngine.Event("FirePlantFire", gameObject);
        // It is fired along the facing that the aiming phase turned toward the player.
        bullet.Shoot(transform.forward, 1.0f);
    }

    public void GetHit()
    {
        anim.SetTrigger("hit");
    }

    void updateDead()
    {
        if (decay < 2)
        {
            // Example: at 1.2 seconds per unit, decay reaches 2 after about 2.4 seconds, after
            // which the property blocks are no longer written.
            decay += Time.deltaTime / 1.2f;
            for (int i = 0; i < meshes.Length; i++)
            {
                // Reading each renderer's existing block first keeps its other per-renderer values
                // while _Decay is overwritten. One block object is reused for all meshes.
                meshes[i].GetPropertyBlock(_propBlock);
                _propBlock.SetFloat("_Decay", decay);
                meshes[i].SetPropertyBlock(_propBlock);
            }
        }
    }
}
