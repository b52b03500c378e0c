/*
 * Breaks a sign apart when it takes spear damage. The intact mesh and its NPC are swapped for a
 * bottom half with its own NPC, and the top half is launched away from the attack origin. Every
 * other damage type is refused by returning false, as is any hit after the first break.
 */
using UnityEngine;

public class BreakableSign : DamageableCharacter {

    public MeshRenderer initialMesh;
    public GameObject bottomHalf;
    public GameObject topHalf;
    public GameObject mainNpc;
    public GameObject bottomNpc;

    bool broken = false;

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1)
    {
        if (broken)
        {
            return false;
        } else
        {
            if (type == DamageType.Spear)
            {
                initialMesh.enabled = false;
                mainNpc.SetActive(false);
                // The prompt is searched for among inactive children as well, because mainNpc was
                // deactivated on the line above. If that prompt was in its triggered state, player
                // input is unpaused.
                ButtonPromptArea bp = mainNpc.GetComponentInChildren<ButtonPromptArea>(true);
                if (bp != null && bp.IsTriggered())
                    PlayerGlobal.instance.UnPauseInput();
                bottomHalf.SetActive(true);
                bottomNpc.SetActive(true);
                broken = true;
                fireOffTop(originPos);
                return true;
            } else
            {
                return false;
            }
        }
    }

    void fireOffTop(Vector3 hitPos)
    {
        topHalf.SetActive(true);
        Rigidbody r = topHalf.GetComponent<Rigidbody>();
        // The top half is launched at speed 15 away from originPos, plus 1 upward. Example: a top
        // half 2 units directly behind the origin gets velocity 15 along that direction and 1 up.
        r.velocity = (r.transform.position - hitPos).normalized * 15f + Vector3.up * 1f;
        r.angularVelocity = new Vector3(Random.Range(-4, 4), Random.Range(-1, 1), Random.Range(-4, 4));
    }
}
