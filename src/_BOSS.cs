using UnityEngine;

public class _BOSS : AI_Brain
{
    protected AILookAtIK ikLookAt;
    protected bool startedFight = false;
    protected float wait { get => ci; set => ci = value; }
    protected float timer { get => ci; set => ci = value; }
    protected Damageable health => cj;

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
        return cj;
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
