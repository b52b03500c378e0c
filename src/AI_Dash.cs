/*
 * Dash attack helper for an enemy. DoAttack takes the current forward as the dash direction, hands
 * it to CharacterMovementControl and fires DashPower, then counts dashingTimer down from
 * maxDashTime in Update. During that window, trigger contacts with a DamageableCharacter on the
 * Default layer take damage.
 */
using UnityEngine;

public class AI_Dash : MonoBehaviour
{
    public float timeBetweenDashes = 1;
    float timer = 1;
    float dashingTimer;

    Rigidbody body;
    InputLock inputLock;
    DashPower dashPower;
    CharacterMovementControl control;

    Vector3 dashVector;

    void Start()
    {
        body = GetComponent<Rigidbody>();
        inputLock = GetComponent<InputLock>();
        dashPower = GetComponent<DashPower>();
        control = GetComponent<CharacterMovementControl>();
        resetTimer();
    }

    void Update()
    {
        if (dashingTimer > 0)
        {
            dashingTimer -= Time.deltaTime;
            if (dashingTimer <= 0)
            {
                endDash();
            }
        }
    }

    public bool IsDashing()
    {
        return dashingTimer > 0;
    }

    /// <summary>
    /// Fraction of the dash still left, from 1 when it starts down to 0 when it ends.
    /// </summary>
    public float DashPercent()
    {
        return dashingTimer / dashPower.maxDashTime;
    }

    private void OnTriggerEnter(Collider col)
    {
        if (enabled)
        {
            if (dashingTimer > 0)
            {
                if (col.gameObject.layer == LayerMask.NameToLayer("Default"))
                {
                    DamageableCharacter d = col.GetComponent<DamageableCharacter>();
                    if (d)
                    {
                        // The position passed is one unit behind the victim along the dash
                        // direction, because dashVector is normalized.
                        d.ReceiveDamage(1f, 1f, d.transform.position - dashVector, col.transform.position, Damageable.DamageType.Standard, 1f);
                    }
                }
            }
        }
    }

    void charge()
    {
        if (timer > 0)
        {
            timer -= Time.deltaTime;
        }
    }

    public void DoAttack()
    {
        doDash();
    }

    void doDash()
    {
        Debug.Log("Do Dash");
        resetTimer();
        dashVector = transform.forward;
        dashVector.Normalize();
        control.SetLastInput(dashVector);
        dashPower.Dash();
        dashingTimer = dashPower.maxDashTime;
    }

    void endDash()
    {
    }

    void resetTimer()
    {
        // Randomizes the cooldown between 1 and 1.5 times timeBetweenDashes; for example, a value
        // of 1 gives 1 to 1.5 seconds.
        timer = timeBetweenDashes * Random.Range(1f, 1.5f);
    }
}
