using UnityEngine;

public class _BOSS : AI_Brain
{
    protected AILookAtIK ikLookAt;
    protected bool startedFight = false;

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
