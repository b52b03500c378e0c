/*
 * Base for bosses on top of AI_Brain: it records whether the fight has started, exposes stateTimer
 * under two names and caches the Damageable for health queries. FinalHit is an empty hook for
 * subclasses.
 */
using UnityEngine;

public class _BOSS : AI_Brain
{
    protected AILookAtIK ikLookAt;
    protected bool startedFight = false;
    /// <summary>
    /// wait and timer both read and write the same stateTimer, so setting one changes the other.
    /// </summary>
    protected float wait { get => stateTimer; set => stateTimer = value; }
    protected float timer { get => stateTimer; set => stateTimer = value; }
    protected Damageable health => damageable;

    public virtual void StartFight() {
        startedFight = true;
    }

    public bool HasFightStarted() {
        return startedFight;
    }

    protected override void Start()
    {
        base.Start();
        ikLookAt = GetComponent<AILookAtIK>();

        damageable = GetComponent<Damageable>();
    }


    public Damageable GetHealth() {
        return damageable;
    }

    public float GetHealthPercent() {
        return damageable.GetCurrentHealthPercent();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    public virtual void FinalHit() {

    }
}
