/*
 * A breakable pot. It takes hits as any Damageable; the hit that empties its health smashes it:
 * the smashed version is spawned in its place with the shards thrown away from the hit, and a
 * BrokenHealPot among them is told where the pot stood so it can put itself together again.
 */
using UnityEngine;

public class Pot : Damageable
{
    public GameObject smashedPrefab;
    public float shardForce = 7f;
    public string soundId = "PotBreak";
    public float respawnInvulTime = 0.5f;

    protected Vector3 startPos;
    protected Quaternion startRot;

    PotChess chessBoard;
    bool smashed;

    protected override void Start()
    {
        base.Start();
        startPos = transform.position;
        startRot = transform.rotation;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (invulTimer > 0f)
            invulTimer -= Time.fixedDeltaTime;
    }

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1.0f)
    {
        if (smashed || IsInvul() || dmg <= 0f || !CanGetHitByDamageType(type))
            return false;

        if (!base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce))
            return false;

        Vector3 dir = hitPos - originPos;
        dir.y = 0f;
        if (dir.magnitude < 0.01f)
            dir = transform.forward;
        dir.Normalize();

        applyHealthChange(-dmg);
        hit(dir);

        if (!IsAlive())
            smash(originPos, hitForce);

        return true;
    }

    // Called on every hit with the flat direction of the hit.
    protected virtual void hit(Vector3 dir)
    {
        ScreenShake.ShakeXY(2f, 2f, 4);
    }

    void smash(Vector3 originPos, float hitForce)
    {
        smashed = true;

        if (smashedPrefab)
        {
            GameObject smashedObj = Instantiate(smashedPrefab, transform.position, transform.rotation);
            smashedObj.transform.SetParent(GameRoom.GetCurrentContents());

            Rigidbody[] shards = smashedObj.GetComponentsInChildren<Rigidbody>();
            for (int i = 0; i < shards.Length; i++)
            {
                float rand = Random.Range(0.9f, 1.4f);
                shards[i].velocity = ((shards[i].position - originPos).normalized + Vector3.up) * shardForce * hitForce * rand;
            }

            GrandmaPot.AddPot(smashedObj);
            checkHealer(smashedObj);

            if (chessBoard)
            {
                BrokenHealPot healer = smashedObj.GetComponent<BrokenHealPot>();
                if (healer)
                    healer.SetChessBoard(chessBoard);
            }
        }

        smashedPot();
        Destroy(gameObject);
    }

    protected virtual void smashedPot()
    {
        if (soundId != "")
            SoundEngine.Event(soundId, gameObject);
    }

    protected virtual void checkHealer(GameObject smashed)
    {
        BrokenHealPot healer = smashed.GetComponent<BrokenHealPot>();
        if (healer)
        {
            healer.transform.SetParent(transform.parent);
            healer.Init("", startPos, startRot);
        }
    }

    // The pot was just put together again by a BrokenHealPot.
    public void Respawned()
    {
        invulTimer = respawnInvulTime;
    }

    public void SetChessBoard(PotChess board)
    {
        chessBoard = board;
    }

    public void SetSoundId(string id)
    {
        soundId = id;
    }

    // The pot was moved to a new spot to be used again (PotBeltSpawner).
    public void ResetPosition()
    {
        startPos = transform.position;
        startRot = transform.rotation;
        currentHealth = maxHealth;

        Rigidbody body = GetComponent<Rigidbody>();
        if (body)
        {
            body.velocity = Vector3.zero;
            body.angularVelocity = Vector3.zero;
        }
    }
}
