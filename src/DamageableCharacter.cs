/*
 * Handles a character's hits: invulnerability windows, blood, knockback, hit flashes on the
 * meshes, and a shader crack amount tied to lost health, plus death, ragdoll spawning and
 * drowning. init runs once, from Start or lazily from ResetCracks and ForceFlash, and caches
 * components and the base materials that flashes later restore. ReceiveDamage lowers health
 * through applyHealthChange, which refreshes the health bar and cracks. A killing blow then runs
 * handleNoHealth, Die and spawnRagDoll; any other hit starts invulnerability frames and a flash.
 * Update steps the flash sequence and corpse blood drips, while FixedUpdate counts down
 * invulnerability, damps corpse sliding, pulses cracks and sinks drowning characters.
 */
using InControl;
using UnityEngine;
using UnityEngine.UI;

public class DamageableCharacter : Damageable
{

    /// <summary>
    /// onDeathActions disables each non-null entry, and it indexes the array without a null check.
    /// </summary>
    public MonoBehaviour[] decativateOnDeath;

    public bool deactivateObjectOnDeath;

    public GameObject bloodVoumePrefab;
    public Vector3 bloodVolumeSpawnOffset;
    public float bloodVolumeScaleModifier = 1.0f;
    public float characterDiameter;

    /// <summary>
    /// Length in seconds of the window that activateInvulFrames opens; FixedUpdate counts it down.
    /// </summary>
    public float maxInvulTime = 0.1f;

    public GameObject deathPrefab;
    public GameObject ragDollPrefab;
    /// <summary>
    /// Renderers that flash and show cracks; baseMaterial uses the same indices.
    /// </summary>
    public Renderer[] mesh;

    public UIEnergyBar healthBar;

    public AnimationCurve crackAppearanceCurve = AnimationCurve.Linear(0, 0, 1, 1);

    /// <summary>
    /// Captured once from sharedMaterial in initMeshes; entries stay null for null renderers.
    /// </summary>
    protected Material[] baseMaterial;

    /// <summary>
    /// flashTimer counts down in Update; maxFlashTime is the interval added back at each toggle;
    /// flashCount is the number of toggles left.
    /// </summary>
    private float flashTimer;
    private float maxFlashTime;
    private bool flashState;
    public int maxFlashes = 5;
    private int flashCount;

    protected Rigidbody rigidBody;
    private Color meshBaseColor;
    private Damageable.DamageType currentDamageType;

    protected CharacterKnockBack knockBack;

    private float deathColor = 1.0f;
    private CharacterMovementControl control;

    private Material flashInstance;

    /// <summary>
    /// Random per character, from 0.86 to 0.94, and multiplied into horizontal velocity each fixed
    /// step while dead, e.g. at 0.9 a speed of 10 falls to about 3.5 after ten steps.
    /// </summary>
    private float deathFriction;

    private bool initialisedMeshes;

    protected MaterialPropertyBlock propertyBlock;

    public ParticleSystem decayParticles;
    private ParticleSystem.EmissionModule decayEmission;

    public Color flashColor;

    public float flashIntensity = 1.0f;

    public float electricScale = 0.07f;

    private bool doneInit;

    /// <summary>
    /// A cooldown that limits RemoveInvul to once per 0.1 seconds.
    /// </summary>
    private float justRemovedInvul;

    protected override void Start()
    {
        init();
    }

    /// <summary>
    /// doneInit lets Start, ResetCracks and ForceFlash all call this while setup runs once;
    /// base.Start is what sets finishedStartup.
    /// </summary>
    private void init()
    {
        if (!doneInit)
        {
            doneInit = true;

            base.Start();

            Animator animator = GetComponent<Animator>();
            if (animator)
            {
                animator.keepAnimatorControllerStateOnDisable = true;
            }

            initMeshes();
            rigidBody = GetComponent<Rigidbody>();
            control = GetComponent<CharacterMovementControl>();
            currentHealth = maxHealth;

            deathFriction = Random.Range(0.86f, 0.94f);

            knockBack = GetComponent<CharacterKnockBack>();
            propertyBlock = new MaterialPropertyBlock();

            // Works because propertyBlock was created just above; before that, setCrackAmount does
            // nothing.
            setCrackAmount(0.0f);
        }
    }

    /// <summary>
    /// Captures the shared materials before any flash assigns others, so later restores return the
    /// originals. ReceiveDamage also calls this because the ragdoll copy in spawnRagDoll is hit
    /// right after it is instantiated, before its own Start has run.
    /// </summary>
    public void initMeshes()
    {
        if (!initialisedMeshes)
        {
            initialisedMeshes = true;
            baseMaterial = new Material[mesh.Length];

            for (int i = 0; i < mesh.Length; i++)
            {
                if (mesh[i] != null)
                {
                    baseMaterial[i] = mesh[i].sharedMaterial;
                }
            }

            flashInstance = Globals.instance.whiteFlashMaterial;
        }
    }

    public void ResetBaseMaterial()
    {
        for (int i = 0; i < mesh.Length; i++)
        {
                if (mesh[i])
            {
                mesh[i].material = baseMaterial[i];
            }
        }
    }

    public void SetCrackAmount(float c)
    {
        setCrackAmount(c);
    }

    /// <summary>
    /// Reads each renderer's current property block first, so other values on it are kept, then
    /// writes _Cracked through crackAppearanceCurve. Nothing happens until init has created
    /// propertyBlock.
    /// </summary>
    virtual protected void setCrackAmount(float c)
    {
        if (mesh != null && propertyBlock != null)
        {

            for (int i = 0; i < mesh.Length; i++)
            {
                if (mesh[i])
                {
                    mesh[i].GetPropertyBlock(propertyBlock);

                    propertyBlock.SetFloat("_Cracked", crackAppearanceCurve.Evaluate(c));

                    mesh[i].SetPropertyBlock(propertyBlock);
                }
            }

            if (decayParticles)
            {
                // Decay particles emit 40 per unit of crack above 0.2, e.g. c = 0.7 gives 20 per
                // second. At 0.2 or below the rate is left at its previous value rather than set
                // to zero.
                float x = c - 0.2f;

                if (x > 0.0f)
                {
                    decayEmission = decayParticles.emission;
                    decayEmission.rateOverTime = x * 40;
                }
            }
        }
    }

    /// <summary>
    /// The base step runs first and handles the just-hit window and poison. The timers may dip
    /// slightly below zero, which is harmless because every check uses &gt; 0.
    /// </summary>
    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (invulTimer > 0)
        {
            invulTimer -= Time.fixedDeltaTime;
        }

        if (explosionInvulTimer > 0)
        {
            explosionInvulTimer -= Time.fixedDeltaTime;
        }

        // Only x and z are damped, so gravity, which onDeathActions turns on, still acts.
        if (!IsAlive() && rigidBody != null)
        {
            Vector3 newVel = rigidBody.velocity;

            newVel.x *= deathFriction;
            newVel.z *= deathFriction;

            rigidBody.velocity = newVel;
        }

        updateCracks();
        updateDrown();
    }

    /// <summary>
    /// Clears both the normal and explosion windows.
    /// </summary>
    public void RemoveInvul()
    {
        if (justRemovedInvul <= 0.0f)
        {
            invulTimer = 0;
            explosionInvulTimer = 0;
            justRemovedInvul = 0.1f;
        }
    }

    protected virtual void Update()
    {
        if (justRemovedInvul > 0.0f)
        {
            justRemovedInvul -= Time.deltaTime;
        }

        // This holds whenever flashCount > 0. While a flash runs, the corpse update further down
        // is paused.
        if (flashTimer > 0 && flashCount > 0 || flashCount > 0)
        {
            // doneOneFlash is false right after flash(), so the first frame spends no time and the
            // colour flash() set lasts a full interval.
            if (doneOneFlash)
            {
                flashTimer -= Time.deltaTime;
            }

            doneOneFlash = true;

            if (flashTimer <= 0)
            {
                // Lightning reassigns the electrocute material at every toggle; the other branches
                // only change emission on the material already on the renderer.
                if (currentDamageType == Damageable.DamageType.Lightning)
                {
                    for (int i = 0; i < mesh.Length; i++)
                    {
                        if (mesh[i])
                        {
                            mesh[i].material = Globals.instance.electrocuteMaterial;
                            mesh[i].material.SetFloat("_Scale", electricScale);
                            mesh[i].material.SetColor("_Color", 4.0f * (flashState ? Globals.instance.flashLightningColor : Globals.instance.flashColor2));
                            mesh[i].material.SetColor("_Color2", 4.0f * (flashState ? Globals.instance.flashColor2 : Globals.instance.flashLightningColor));
                        }
                    }
                }
                else if (currentDamageType == Damageable.DamageType.Fire || currentDamageType == Damageable.DamageType.FireDot)
                {
                    for (int i = 0; i < mesh.Length; i++)
                    {
                        if (mesh[i])
                        {
                            mesh[i].material.SetColor("_EmissionColor", 2.0f * (flashState ? Globals.instance.flashBurnColor0 : Globals.instance.flashBurnColor1));
                        }
                    }
                }
                else if (currentDamageType == Damageable.DamageType.Poison)
                {
                    for (int i = 0; i < mesh.Length; i++)
                    {
                        if (mesh[i])
                        {
                            mesh[i].material.SetColor("_EmissionColor", 2.0f * (flashState ? Globals.instance.flashPoisonColor0 : Globals.instance.flashPoisonColor1));
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < mesh.Length; i++)
                    {
                        if (mesh[i])
                        {
                            // An alpha of 0.1 or less counts as no custom flashColor, so the
                            // global colour is used.
                            if (flashColor.a <= 0.1f)
                            {
                                mesh[i].material.SetColor("_EmissionColor", 2.0f * (flashState ? Globals.instance.flashColor1 : Globals.instance.flashColor2) * flashIntensity);
                            }
                            else
                            {
                                mesh[i].material.SetColor("_EmissionColor", 2.0f * (flashState ? flashColor : Globals.instance.flashColor2) * flashIntensity);
                            }
                        }
                    }
                }

                // Adding keeps any overshoot, e.g. a timer at -0.01 with a 0.05 interval resumes
                // at 0.04. flash(0.05f, 5) gives five toggles, about 0.25 seconds in all.
                flashTimer += maxFlashTime;
                flashState = !flashState;
                flashCount--;

                // After the last toggle the base materials return and the crack amount is
                // reapplied from current health.
                if (flashCount <= 0)
                {
                    if (mesh != null)
                    {
                        for (int i = 0; i < mesh.Length; i++)
                        {
                            if (mesh[i])
                            {
                                mesh[i].material = baseMaterial[i];
                            }
                        }
                    }

                    updateCracksPropBlock();
                }
            }
        }
        else
        {
            if (!IsAlive())
            {
                updateCorpse();
            }
        }
    }

    /// <summary>
    /// Drips blood every 0.5 seconds, up to five times; deadTimerSpurt is counted down but not read
    /// here.
    /// </summary>
    virtual protected void updateCorpse()
    {
        updateDead();

        if (deadTimerSpurt > 0.0f)
        {
            deadTimerSpurt -= Time.deltaTime;
        }

        if (deadBloodTimer > 0.0f && deadBloodDripCount < 5)
        {
            deadBloodTimer -= Time.deltaTime;

            if (deadBloodTimer <= 0.0f)
            {
                deadBloodTimer = 0.5f;

                deadBloodDripCount++;

                emitBloodDrip();
            }
        }
    }

    /// <summary>
    /// Explosions are checked only against the explosion window, and other types only against the
    /// normal window, with Drown passing through. Hits of 0.5 or less ignore invulnerability, e.g.
    /// 0.4 lands during a window while 1.0 returns false. Zero or negative damage is rejected after
    /// those checks.
    /// </summary>
    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1.0f)
    {
        if (!finishedStartup)
        {
            return false;
        }

        if (type == DamageType.Explosion)
        {
            if (IsInvulExp() && dmg > 0.5f)
            {
                return false;
            }
        }
        else
        {
            if (IsInvul() && type != DamageType.Drown && dmg > 0.5f)
            {
                return false;
            }
        }

        if (dmg <= 0.0f)
        {
            return false;
        }

        initMeshes();

        SoundEngine.Switch("SwordCollision", wwiseHitType, PlayerGlobal.instance.gameObject);

        currentDamageType = type;

        // A dead target still gets true back, but its health and flash are left alone.
        if (IsAlive())
        {
            Vector3 hitDir = hitPos - originPos;
            hitDir.Normalize();

            if (type != DamageType.Drown)
                SpawnBlood(hitPos, hitDir, 3, 5);
            else
                startDrown();

            applyHealthChange(-dmg);

            // base.ReceiveDamage runs only on non-lethal hits, so a killing blow sets no just-hit
            // window, plays no take-damage sound and deals no poise damage.
            if (currentHealth <= 0)
            {
                handleNoHealth(hitPos, hitDir, originPos);
                GameTools.WaitFrames(6);
            }
            else
            {
                // Drown and FireDot skip the blood volume, the frame wait and the screen shake.
                switch (type)
                {
                    case DamageType.Drown:
                    case DamageType.FireDot:

                        break;
                    default:
                        spawnBloodVolume(hitPos + hitDir * characterDiameter, hitDir, 0.8f * bloodVolumeScaleModifier);
                        GameTools.WaitFrames(3);
                        ScreenShake.ShakeXY(6.0f, 6.0f, 4);
                        break;
                }

                activateInvulFrames(type);

                if (knockBack)
                {
                    // Scales with hitForce: 1 gives a push of 12 for 0.2, and 0 gives none.
                    knockBack.ApplyExternalVelocity(hitDir * 12.0f * hitForce, 0.2f * hitForce);
                }

                if (type != DamageType.FireDot)
                {
                    this.gameObject.SendMessage("GetHit", SendMessageOptions.DontRequireReceiver);
                }

                base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos);
            }


            // Fire types get 3 flashes, Poison 5, and the remaining types maxFlashes. A character
            // with maxFlashes of 1 gets one long 0.2-second flash for Explosion and 5 flashes for
            // Lightning.
            if (currentDamageType == Damageable.DamageType.Fire || currentDamageType == Damageable.DamageType.FireDot)
            {
                flash(0.05f, 3);
            }
            else if (currentDamageType == Damageable.DamageType.Poison)
            {
                flash(0.05f, 5);
            }
            else if (maxFlashes == 1 && currentDamageType == Damageable.DamageType.Explosion)
            {
                flash(0.2f, maxFlashes);
            }
            else if (maxFlashes == 1 && currentDamageType == Damageable.DamageType.Lightning)
            {
                flash(0.05f, 5);
            }
            else
            {
                flash(0.05f, maxFlashes);
            }
        }

        return true;
    }

    /// <summary>
    /// dir arrives normalized, while hitDir is rebuilt unnormalized and then flattened. The body is
    /// thrown horizontally at 20 to 26 units per second; if hit and origin share x and z,
    /// normalized yields zero and there is no throw. The ragdoll then gets that direction times 10
    /// plus 4 upward.
    /// </summary>
    virtual protected void handleNoHealth(Vector3 hitPos, Vector3 dir, Vector3 originPos)
    {
        Vector3 hitDir = hitPos - originPos;

        if (currentDamageType != DamageType.Drown && currentDamageType != DamageType.FireDot)
        {
            spawnBloodVolume(hitPos + dir * characterDiameter, dir, 1.1f * bloodVolumeScaleModifier);
        }

        spawnDeathEffects(dir);

        Vector3 hitDir2 = hitDir;
        hitDir2.y = 0.0f;

        if (rigidBody)
        {
            rigidBody.velocity = hitDir2.normalized * 20.0f * Random.Range(1.0f, 1.3f);
        }

        Die();

        if (rigidBody)
        {
            spawnRagDoll(rigidBody.velocity.normalized * 10.0f + Vector3.up * 4.0f);
        }
    }

    /// <summary>
    /// Needs a Rigidbody to spawn the ragdoll, which falls with a downward start velocity.
    /// </summary>
    public void DieWithRagDoll()
    {
        Die();

        if (rigidBody)
        {

            spawnRagDoll(Vector3.down);
        }
    }

    /// <summary>
    /// Separate windows mean an explosion can land during normal invulnerability and the other way
    /// round. FireDot opens no window, so its ticks never block other hits.
    /// </summary>
    protected void activateInvulFrames(DamageType type)
    {
        if (type == DamageType.Explosion)
        {
            explosionInvulTimer = maxInvulTime;
        }
        else
        if (type != DamageType.FireDot)
        {
            invulTimer = maxInvulTime;
        }
    }

    /// <summary>
    /// The health bar receives a truncated integer, e.g. 2.7 shows as 2.
    /// </summary>
    protected override void applyHealthChange(float value)
    {
        base.applyHealthChange(value);

        if (healthBar)
        {
            healthBar.SetValue((int)currentHealth);
        }

        setCrackAmount(1.0f - GetCurrentHealthPercent());
    }

    private void updateCracksPropBlock()
    {
        setCrackAmount(1.0f - GetCurrentHealthPercent());
    }

    public override void ResetCracks()
    {
        init();

        setCrackAmount(0.0f);
    }

    /// <summary>
    /// Fire and FireDot always use 3 flashes, whatever flashCount asks for.
    /// </summary>
    public void ForceFlash(int flashCount, DamageType t = DamageType.Standard)
    {
        init();

        if (t == DamageType.Fire || t == DamageType.FireDot)
        {
            flash(0.05f, 3);
        }
        else
        {
            flash(0.05f, flashCount);
        }
    }

    /// <summary>
    /// Restarts the crack pulse even when no flashes are requested. The first colour is set right
    /// away, single-flash colours when maxFlashes is 1 or less, and Update toggles the rest.
    /// </summary>
    protected void flash(float time, int flashes)
    {
        crackTimer = maxCrackTime;

        if (flashes <= 0) { return; }
        doneOneFlash = false;

        flashState = false;

        if (mesh != null)
        {
            for (int i = 0; i < mesh.Length; i++)
            {
                if (mesh[i])
                {
                    // Assigns the shared flash material; reading .material afterwards gives this
                    // renderer its own instance, so SetColor does not touch the shared asset.
                    mesh[i].material = flashInstance;

                    if (maxFlashes <= 1)
                    {
                        if (currentDamageType == Damageable.DamageType.Fire || currentDamageType == Damageable.DamageType.FireDot)
                        {
                            mesh[i].material.SetColor("_EmissionColor", 2.0f * Globals.instance.flashBurnColor0);
                        }
                        else
                        if (currentDamageType == Damageable.DamageType.Lightning)
                        {
                            mesh[i].material = Globals.instance.electrocuteMaterial;
                            mesh[i].material.SetFloat("_Scale", electricScale);
                            mesh[i].material.SetColor("_Color", 4.0f * (flashState ? Globals.instance.flashLightningColor : Globals.instance.flashColor2));
                            mesh[i].material.SetColor("_Color2", 4.0f * (flashState ? Globals.instance.flashColor2 : Globals.instance.flashLightningColor));
                        }
                        else
                        {
                            mesh[i].material.SetColor("_EmissionColor", flashIntensity * flashColor);
                        }
                    }
                    else
                    {
                        if (currentDamageType == Damageable.DamageType.Fire || currentDamageType == Damageable.DamageType.FireDot)
                        {
                            mesh[i].material.SetColor("_EmissionColor", 2.0f * Globals.instance.flashBurnColor0);
                        }
                        else
                        if (currentDamageType == Damageable.DamageType.Poison)
                        {
                            mesh[i].material.SetColor("_EmissionColor", 2.0f * Globals.instance.flashPoisonColor0);
                        }
                        else
                        {
                            if (currentDamageType == Damageable.DamageType.Lightning)
                            {
                                mesh[i].material.SetColor("_EmissionColor", 2.0f * Globals.instance.flashLightningColor);
                            }
                            else
                            {
                                mesh[i].material.SetColor("_EmissionColor", 2.0f * Globals.instance.flashColor0 * flashIntensity);
                            }
                        }
                    }
                }
            }
        }

        flashTimer = maxFlashTime = time;

        flashCount = flashes;
    }

    public void SpawnBlood(Vector3 pos, Vector3 dir, int countMin = 3, int countMax = 5, float minSpeed = 7, float maxSpeed = 20, float spread = 20)
    {
    }

    public void emitBloodDrip()
    {
        SpawnBlood(transform.position, Vector3.up,
            1, 2, 1, 10, 30);
    }

    private void spawnBloodVolume(Vector3 pos, Vector3 dir, float scale = 0.2f)
    {
        if (bloodVoumePrefab)
        {
            // Faces the volume back against dir, and it is scaled uniformly afterwards.
            GameObject gameSpray = Instantiate(bloodVoumePrefab, pos + bloodVolumeSpawnOffset, Quaternion.LookRotation( -dir));

            gameSpray.transform.localScale = new Vector3(scale, scale, scale);
        }
    }

    /// <summary>
    /// The death effect starts as a child. When a ragdoll will be spawned, which happens for any
    /// type but Drown, it moves to the room contents with its world pose kept, because spawnRagDoll
    /// destroys this object.
    /// </summary>
    private void spawnDeathEffects(Vector3 vec)
    {
        if (deathPrefab != null)
        {
            GameObject deathEffect = Instantiate(deathPrefab, transform);

            if (ragDollPrefab && currentDamageType != DamageType.Drown)
            {
                deathEffect.transform.SetParent(GameRoom.GetCurrentContents(), true);
            }
        }

        if (dropPrefab)
        {
            Instantiate(dropPrefab, transform.position, Quaternion.identity);
        }
    }

    /// <summary>
    /// Makes Die's body run once, however many death paths call it.
    /// </summary>
    private bool calledDie = false;

    /// <summary>
    /// Order: ragdoll hook with the current velocity, full cracks, screen shake, onDeathActions,
    /// then the kill sounds.
    /// </summary>
    public virtual void Die()
    {
        if (!calledDie)
        {
            calledDie = true;

            if (rigidBody != null)
            {
                becomeRagdollCorpse(rigidBody.velocity);
            }

            setCrackAmount(1.0f);
            
            ScreenShake.ShakeXY(15.0f, 15.0f, 8);

            onDeathActions();

            if (playDefaultEnemyKillSound)
            {
                SoundEngine.Event("EnemyKill", gameObject);
            }

            SoundEngine.Event(wwiseDeathType, gameObject);
        }
    }

    protected virtual void onDeathActions()
    {
        gameObject.SendMessage("OnDeath", SendMessageOptions.DontRequireReceiver);

        if (decayParticles)
        {
            decayEmission = decayParticles.emission;
            decayEmission.rateOverTime = 0.0f;
        }

        for (int i = 0; i < decativateOnDeath.Length; i++)
        {
            if (decativateOnDeath[i] != null)
            {
                decativateOnDeath[i].enabled = false;
            }
        }

        if (rigidBody)
        {
            rigidBody.useGravity = true;
        }

        // foreach over a Transform visits direct children only, so deeper descendants keep their
        // layers.
        gameObject.layer = LayerMask.NameToLayer("Corpses");

        foreach (Transform tn in transform)
        {
            tn.gameObject.layer = gameObject.layer;
        }

        if (deactivateObjectOnDeath)
        {
            Destroy(gameObject);
        }
    }

    virtual protected void updateDead()
    {
    }

    /// <summary>
    /// Returns Vector3.zero when there is no CharacterMovementControl.
    /// </summary>
    public override Vector3 GetCentrePoint()
    {
        if (control == null)
        {
            return Vector3.zero;
        }

        return control.GetCentrePoint();
    }

    /// <summary>
    /// Does nothing for Drown or when there is no prefab, and this object then stays. Otherwise the
    /// copy is posed from this transform, its bodies launched and parented to the room, and its
    /// Damageable marked started and hit once with the same damage type. Any BurnDebuff moves to
    /// the ragdoll body and ends. Flashes are then reset and this object is destroyed.
    /// </summary>
    private void spawnRagDoll(Vector3 vec)
    {
        if (ragDollPrefab && currentDamageType != DamageType.Drown)
        {
            GameObject ourCopy = Instantiate(ragDollPrefab, transform.position, transform.rotation);

            RagdollClone cloner = ourCopy.GetComponent<RagdollClone>();

            if (cloner != null)
            {
                cloner.Generate(transform);
            }

            Rigidbody[] allBodies = ourCopy.GetComponentsInChildren<Rigidbody>();

            for (int i = 0; i < allBodies.Length; i++)
            {
                if (allBodies[i].gameObject.activeInHierarchy)
                {
                    // Each active body gets 0.5 to 1.5 times vec; a body named "mask" also spins,
                    // with integer torque from -1000 to 999 per axis.
                    allBodies[i].velocity = vec * Random.Range(0.5f, 1.5f);

                    if(allBodies[i].gameObject.name== "mask")
                        allBodies[i].AddTorque(Random.Range(-1000, 1000), Random.Range(-1000, 1000), Random.Range(-1000, 1000));
                }
            }

            corpseTransform = ourCopy.transform;
            corpseTransform.SetParent(GameRoom.GetCurrentContents());

            RagdollControl rag = ourCopy.GetComponent<RagdollControl>();
            if (rag)
            {
                rag.Init();
            }

            Damageable dmgCopy = ourCopy.GetComponent<Damageable>();

            if (dmgCopy)
            {
                dmgCopy.finishedStartup = true;

                dmgCopy.ReceiveDamage(1.0f, 0, transform.position, transform.position, currentDamageType, 0.0f);

                BurnDebuff burnDebuff = GetComponentInChildren<BurnDebuff>();

                if (burnDebuff)
                {
                    if (rag)
                    {
                        Rigidbody body = rag.GetBody();

                        if (body)
                        {
                            burnDebuff.transform.SetParent(body.transform);
                            burnDebuff.transform.localPosition = Vector3.zero;
                        }
                    }

                    burnDebuff.EndBurn();
                }
            }

            resetFlash();

            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Zeroing flashCount ends the sequence in Update before the materials are restored.
    /// </summary>
    private void resetFlash()
    {
        flashCount = 0;

        if (flashCount <= 0)
        {
            if (mesh != null)
            {
                for (int i = 0; i < mesh.Length; i++)
                {
                    if (mesh[i])
                    {
                        mesh[i].material = baseMaterial[i];
                    }
                }
            }

            updateCracksPropBlock();
        }
    }

    /// <summary>
    /// index must lie within mesh, and initMeshes must have run.
    /// </summary>
    public void ResetMaterialMesh(int index)
    {
        if (mesh[index])
        {
            mesh[index].material = baseMaterial[index];
        }
    }

    /// <summary>
    /// Called from FixedUpdate, where Time.deltaTime equals the fixed step. The pulse adds up to
    /// 0.25 and fades over 0.5 seconds, e.g. 40% health lost with crackTimer at 0.25 gives 0.4 +
    /// 0.125 = 0.525.
    /// </summary>
    virtual protected void updateCracks()
    {
        if (crackTimer > 0.0f)
        {
            crackTimer -= Time.deltaTime;

            float flux = (crackTimer / maxCrackTime) * crackFluxPower;

            setCrackAmount(1.0f - GetCurrentHealthPercent() + flux);
        }
    }

    private float maxCrackTime = 0.5f;
    private float crackFluxPower = 0.25f;

    /// <summary>
    /// drownTimer is the 8-second drowning span, drownDelay holds off sinking, and drownTween is
    /// the sinking speed.
    /// </summary>
    private float drownTimer;
    private float drownDelay;

    private float deadBloodTimer = 0.5f;
    private float drownTween = 2.0f;

    private float deadTimerSpurt = 1.0f;
    private int deadBloodDripCount;

    private float crackTimer;
    public GameObject dropPrefab;
    private bool doneOneFlash;

    /// <summary>
    /// Only starts when not already drowning. It goes kinematic at once unless a delay is set,
    /// disables the AI, clears bool and trigger parameters and plays Drown.
    /// </summary>
    virtual protected void startDrown()
    {
        if (drownTimer <= 0.0f)
        {
            drownTimer = 8f;

            if (drownDelay <= 0.0f && rigidBody)
            {
                rigidBody.isKinematic = true;
            }

            AI_Brain brainController = GetComponentInChildren<AI_Brain>();
            if (brainController)
            {
                brainController.enabled = false;
            }

            Animator anim = GetComponentInChildren<Animator>();

            if (anim)
            {
                foreach (var param in anim.parameters)
                {
                    if (param.type == AnimatorControllerParameterType.Bool || param.type == AnimatorControllerParameterType.Trigger)
                    {
                        anim.SetBool(param.name, false);
                    }
                }

                anim.Play("Drown");
            }
        }
    }

    public void SetDrownTween(float value)
    {
        drownTween = value;
    }

    public void SetDrownDelay(float value)
    {
        drownDelay = value;
    }

    /// <summary>
    /// The delay is used up inside the same 8 seconds. After it, the speed eases from its start
    /// down to about 1, e.g. 2 reaches 1 after roughly one second, while the body is kept kinematic
    /// and moved down. When the timer ends the object is destroyed.
    /// </summary>
    virtual protected void updateDrown()
    {
        if (drownTimer > 0f)
        {
            if (drownDelay <= 0.0f)
            {
                if(drownTween > 1.0f)
                {
                    drownTween -= Time.fixedDeltaTime;
                }

                if (rigidBody)
                {
                    rigidBody.isKinematic = true;
                }

                transform.position += Vector3.down * Time.fixedDeltaTime * drownTween;
            }
            else
            {
                drownDelay -= Time.fixedDeltaTime;
            }

            drownTimer -= Time.fixedDeltaTime;

            if (drownTimer <= 0f)
            {
                Destroy(gameObject);
            }
        }
    }
}
