/*
 * Runs the reassembly of a smashed pot. Init records the pot's key, its original pose and its
 * shards. Update then counts down deadTime while canHeal is set, and tweens the shards back in two
 * phases, Recover and then Glue, with each shard staggered by a random multiplier. When gluing
 * ends, respawn replaces the shards and this object with a fresh pot built from the prefab, then
 * hands over the key and the chess board link.
 */
using UnityEngine;
using Pathfinding;

public class BrokenHealPot : MonoBehaviour {

    public AnimationCurve tweenCurve;
    public AnimationCurve glueCurve;

    public GameObject fullPotPrefab;

    private Material glowMat;
    private float glowTween;
    public AnimationCurve glowCurve;
    private float glowTime = 1f;

    public float deadTime = 3f;
    public float recoverTime = 1f;
    public float glueTime = 1f;
    private float tween;
    private float glueTween;

    private PotShard[] shards;
    /// <summary>
    /// Each multiplier lies between 1 and 2, so a shard's curve input reaches 1 sooner than the
    /// shared tween does. Example: a multiplier of 1.5 evaluates the curve at 1 once tween is about
    /// 0.67.
    /// </summary>
    private float[] multipliers;

    Vector3 startPos;
    Quaternion startRot;

    string keyId;

    public bool canHeal = true;
    PotChess chessBoardMaster;

    bool doHeal;

    public void Init(string keyId, Vector3 pos, Quaternion rot)
    {
        this.keyId = keyId;

        startPos = pos;
        startRot = rot;

        shards = GetComponentsInChildren<PotShard>();

        for (int x = 0; x < shards.Length; x++)
        {
            shards[x].Init(startPos, startRot);
        }

        multipliers = new float[shards.Length];
        for (int x = 0; x < multipliers.Length; x++)
        {
            multipliers[x] = 1f + UnityEngine.Random.Range(0f, 1f);
        }
    }

    void Update ()
    {
        if (deadTime > 0f && canHeal)
        {
            deadTime -= Time.deltaTime;

            // Once deadTime is at or below zero this block stops running, so the start sound fires
            // only once. ManualHeal with a positive timer starts the countdown again.
            if (deadTime <= 0f)
            {
                SoundEngine.Event("PotBeginReassemble", gameObject);
                doHeal = true;
            }
        }

        if (doHeal)
        {
            if (tween < 1f)
            {
                tween += Time.deltaTime / recoverTime;

                if (tween >= 1f)
                {
                    // Clamping to 1 makes the next frame move on to the glue phase.
                    tween = 1f;
                    SoundEngine.Event("PotReassemble", gameObject);
                }

                for (int x = 0; x < shards.Length; x++)
                    shards[x].Recover(tweenCurve.Evaluate(tween * multipliers[x]));
            }
            else if (glueTween < 1f)
            {
                glueTween += Time.deltaTime / glueTime;

                if (glueTween >= 1f)
                {
                    glueTween = 1f;
                    // Destroy is deferred to the end of the frame, so the shards can still be
                    // glued on this frame after respawn.
                    respawn();
                }

                for (int x = 0; x < shards.Length; x++)
                    shards[x].Glue(glueCurve.Evaluate(glueTween * multipliers[x]));
            }
        }
    }

    public void ManualHeal(float timer = 0.1f)
    {
        deadTime = timer;
    }

    void respawn()
    {
        //Replicate the pot.
        for (int x = 0; x < shards.Length; x++)
        {
            Destroy(shards[x].gameObject);
        }

        GameObject fullPotInstance = Instantiate(fullPotPrefab, startPos, startRot);
        fullPotInstance.transform.SetParent(transform.parent);

        PotKey potK = fullPotInstance.GetComponent<PotKey>();
        if (potK)
        {
            potK.keyId = keyId;
        }
        PotKey.UnSmash(keyId);

        // Because destruction is deferred, the chess board handoff below still runs.
        Destroy(gameObject);        //Destroy ourselves.

        //Perform actions here, depending on if it's a chess piece.
        Pot p = fullPotInstance.GetComponent<Pot>();
        if (p)
        {
            p.Respawned();

            if (chessBoardMaster)
            {
                p.SetChessBoard(chessBoardMaster);
            }
        }
    }

    public Vector3 GetStartPos()
    {
        return startPos;
    }

    public void SetChessBoard(PotChess pc)
    {
        chessBoardMaster = pc;

        if (chessBoardMaster)
        {
            chessBoardMaster.AddSmashed(this);
        }
    }
}
