/*
 * Tracks health, damage filtering, invulnerability checks and poison build-up for anything that
 * can be hit. Start copies maxHealth into currentHealth, caches the PoiseControl and sets
 * finishedStartup, and ReceiveDamage rejects every hit until that flag is set. Health changes go
 * through applyHealthChange, which clamps to 0..maxHealth and which subclasses override to add
 * their own reactions. FixedUpdate counts down the just-hit window and drains poison.
 * ApplyPoisonTick fills a poison stack that deals one point of Poison damage each time it reaches
 * 1.
 */
using InControl;
using UnityEngine;

public class Damageable : MonoBehaviour
{
    public enum DamageType
    {
        Standard,
        Lightning,
        Fire,
        Explosion,
        Arrow,
        Drown,
        Projectile,
        Laser,
        Hole,
        Slam,
        Poison,
        FireDot,
        Spear,
        Whip
    };

    /// <summary>
    /// Start overwrites this with maxHealth, and IsAlive treats any value above zero as alive.
    /// </summary>
    protected float currentHealth = 1.0f;

    /// <summary>
    /// Nothing in this class counts these timers down; IsInvul and IsInvulExp only read them, so
    /// whatever sets them must also decrement them.
    /// </summary>
    protected float invulTimer;
    protected float explosionInvulTimer;

    public float maxHealth = 1.0f;

    /// <summary>
    /// ReceiveDamage returns false until this is true; Start sets it, and other code can set it
    /// directly on objects whose Start has not yet run.
    /// </summary>
    [HideInInspector]
    public bool finishedStartup;

    protected bool sparkOnHit = true;

    protected PoiseControl poiseControl;

    public bool homingTarget = true;

    public string wwiseTakeDamageId = "";
    public string wwiseHitType = "Enemy";
    public string wwiseDeathType = "";

    /// <summary>
    /// Null or empty means every damage type can hit; see CanGetHitByDamageType.
    /// </summary>
    public DamageType[] ignoreDamage;

    public bool refuelArrowCharge = true;

    public bool playDefaultEnemyKillSound = true;

    public bool hookshotTarget = true;
    public bool spawnSlashEffects = true;

    public bool useLargeExplosionRadius;
    public bool playerDamageOnly;

    protected bool playerBombPrep;


    public bool canPotentiallyDodge;

    /// <summary>
    /// Set to 0.2 seconds on each accepted hit and reduced each fixed step; JustGotHit reports true
    /// while it is positive.
    /// </summary>
    private float justGotHitTimer;

    private float deadTimer;
    private Quaternion startDeadRot;
    private Quaternion targetDeadRot;
    private bool ragdollCorpse;
    protected Transform corpseTransform;

    protected virtual void Start()
    {
        currentHealth = maxHealth;
        poiseControl = GetComponent<PoiseControl>();
        finishedStartup = true;
    }

    /// <summary>
    /// Linear scan of ignoreDamage, so duplicate entries have no extra effect and a null array lets
    /// every type through.
    /// </summary>
    public bool CanGetHitByDamageType(DamageType type)
    {
        if (ignoreDamage == null)
        {
            return true;
        }

        for (int i = 0; i < ignoreDamage.Length; i++)
        {
            if (ignoreDamage[i] == type)
            {
                return false;
            }
        }

        return true;
    }

    public virtual void ResetCracks()
    {
    }

    public virtual bool CanHit(Vector3 origin, DamageType type)
    {
        return CanGetHitByDamageType(type);
    }

    /// <summary>
    /// Only restarts the just-hit window, plays the take-damage sound when an id is set and
    /// forwards poise damage; it never changes health, and dmg, the positions, type and hitForce go
    /// unused here.
    /// </summary>
    public virtual bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1.0f)
    {
        if (!finishedStartup)
        {
            return false;
        }

        justGotHitTimer = 0.2f;

        if (wwiseTakeDamageId != "")
        {
            SoundEngine.Event(wwiseTakeDamageId, gameObject);
        }

        if (poiseControl)
        {
            poiseControl.ReceivePoiseDamage(poiseDmg);
        }

        return true;
    }

    public void SetHealth(float value)
    {
        currentHealth = value;
    }

    public void SetPlayerBombPrep()
    {
        playerBombPrep = true;
    }

    public void ClearPlayerBombPrep()
    {
        playerBombPrep = false;
    }

    public virtual bool IsInvul()
    {
        return invulTimer > 0 || !IsAlive(); //This is a fix to stop you completing the level on death
    }

    public virtual bool IsInvulExp()
    {
        return explosionInvulTimer > 0 || !IsAlive(); //This is a fix to stop you completing the level on death
    }

    public bool IsAlive()
    {
        return currentHealth > 0;
    }

    virtual public Vector3 GetCentrePoint()
    {
        return transform.position;
    }

    public bool ShouldSparkWhenHit()
    {
        return sparkOnHit;
    }

    public void SetInvul(float iTime)
    {
        invulTimer = iTime;
    }

    public void HealToFull()
    {
        Debug.Log("Current: " + currentHealth + " max: " + maxHealth);
        // Adds the difference and lets the clamp in applyHealthChange cap it, e.g. 3 of 10 adds 7.
        applyHealthChange(maxHealth - currentHealth);
    }

    /// <summary>
    /// Adds, then clamps, e.g. 2 + (-5) gives 0 and 8 + 20 with maxHealth 10 gives 10.
    /// </summary>
    protected virtual void applyHealthChange(float value)
    {
        currentHealth += value;

        if (currentHealth <= 0.0f)
        {
            currentHealth = 0.0f;
        }

        if (currentHealth > maxHealth)
        {
            currentHealth = maxHealth;
        }
    }

    protected virtual void becomeRagdollCorpse(Vector3 vel)
    {
    }

    public float GetCurrentHealth()
    {
        return currentHealth;
    }

    public float GetCurrentHealthPercent()
    {
        // For example, 3 of 10 health gives 0.3.
        return currentHealth / maxHealth;
    }

    public void AddHealth(float hp)
    {
        applyHealthChange(hp);
    }

    /// <summary>
    /// Like SetHealth, this skips the clamp and the overridable applyHealthChange, so subclass
    /// reactions to health changes do not run.
    /// </summary>
    public void ForceHealth(float newHp)
    {
        currentHealth = newHp;
    }

    /// <summary>
    /// Returns the transform of the first Rigidbody found under corpseTransform, or null when there
    /// is no corpse or no body.
    /// </summary>
    public Transform GetCorpseTransform()
    {
        if (corpseTransform)
        {
            Rigidbody rb = corpseTransform.GetComponentInChildren<Rigidbody>();

            if (rb)
            {
                return rb.transform;
            }
        }

        return null;
    }

    public virtual void IsBeingHomedOn(Bullet b)
    {
    }

    public virtual void HandleCollision(Collider col, Damageable from)
    {
    }

    public virtual void HandleTriggerExit(Collider col, Damageable from)
    {
    }

    /// <summary>
    /// Each call adds fixedDeltaTime / maxTime, so a call every fixed step fills the stack in
    /// maxTime seconds, e.g. 0.02 / 2 = 0.01 per call, so the stack is full after 100 calls.
    /// Setting poisonFrame stops updatePoison from draining the stack on that step.
    /// </summary>
    public bool ApplyPoisonTick(float maxTime, Color poisonVignetteShift)
    {
        this.poisonVignetteShift = poisonVignetteShift;
        poisonFrame = true;
        poisonStack += Time.fixedDeltaTime / maxTime;

        SoundEngine.SetFloat("PoisonAmount", poisonStack);

        // A full stack resets to zero and deals one Poison hit with no force; the caller learns of
        // it from the return value.
        if (poisonStack >= 1.0f)
        {
            poisonStack = 0.0f;
            ReceiveDamage(1.0f, 0, transform.position, transform.position, DamageType.Poison, 0.0f);
            return true;
        }

        return false;
    }

    virtual protected void FixedUpdate()
    {
        if (justGotHitTimer > 0.0f)
        {
            justGotHitTimer -= Time.fixedDeltaTime;
        }

        updatePoison();
    }

    public bool JustGotHit()
    {
        return justGotHitTimer > 0.0f;
    }

    /// <summary>
    /// A pending poisonFrame is consumed instead of draining. Otherwise the stack loses half a unit
    /// per second, so a full stack empties in 2 seconds, clamped at zero.
    /// </summary>
    virtual protected void updatePoison()
    {
        if (poisonFrame)
        {
            poisonFrame = false;
        }
        else
        {
            if (poisonStack > 0.0f)
            {
                poisonStack -= Time.fixedDeltaTime / 2.0f;

                if (poisonStack < 0.0f)
                {
                    poisonStack = 0.0f;
                }
            }
        }
    }

    public virtual bool ShouldRefuelArrowCharge()
    {
        return refuelArrowCharge;
    }
    /// <summary>
    /// Shared by ApplyPoisonTick and updatePoison; poisonVignetteShift is only stored here.
    /// </summary>
    protected float poisonStack;
    protected bool poisonFrame;
    protected Color poisonVignetteShift;
}
