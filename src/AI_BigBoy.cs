/*
 * A grunt variant that, on each physics step after the base grunt logic, turns its look IK toward
 * the player while its combat engagement reports being in combat.
 */
using UnityEngine;

public class AI_BigBoy : AI_Grunt
{
    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();

    }

    protected override void startAttack()
    {
        base.startAttack();


    }

    public override bool SetState(AIState newState)
    {
        return base.SetState(newState);
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        AIState m_state = GetState();

        if (combatEngagement.IsInCombat())
        {
            // The call has to repeat each step, because AILookAtIK clears its target weight after
            // every use.
            lookIk.LookAt(PlayerGlobal.instance.transform.position);
        }



    }
}
