/*
 * Strips armor pieces off a character in a fixed order as its health falls below thresholds.
 * LateUpdate caches each bone's pose after animation. Each damage call applies the base damage,
 * then popOffArmor removes at most one piece: it hides the attached object and spawns a loose copy
 * flung away from the hit origin. The four arrays are indexed together by armorIndex, so their
 * entries must line up.
 */
using UnityEngine;

public class DamageableArmor : DamageableCharacter
{
    public GameObject[] armorDisable;
    public GameObject[] armorPrefab;
    public Transform[] armorBone;
    public int[] hpReq;

    private int armorIndex;
    private Vector3[] armorPos;
    private Quaternion[] armorRot;

    protected override void Start()
    {
        base.Start();

        armorPos = new Vector3[armorBone.Length];
        armorRot = new Quaternion[armorBone.Length];
    }

    private void LateUpdate()
    {
        for(int a = 0; a < armorBone.Length; a++)
        {
            armorPos[a] = armorBone[a].position;
            armorRot[a] = armorBone[a].rotation;
        }
    }

    private void popOffArmor(Vector3 origin)
    {
        if (armorIndex < armorDisable.Length)
        {
            // One piece per hit: with hpReq {8, 4}, a hit that drops health to 3 pops only piece
            // 0, and piece 1 pops on the next hit.
            if (currentHealth < hpReq[armorIndex])
            {
                armorDisable[armorIndex].SetActive(false);
                GameObject _shield = Instantiate(armorPrefab[armorIndex], armorPos[armorIndex], armorRot[armorIndex]);
                _shield.transform.SetParent(GameRoom.GetCurrentContents());

                Rigidbody _shieldBody = _shield.GetComponentInChildren<Rigidbody>();

                if (_shieldBody)
                {
                    // Initial velocity is 10 along the direction away from the origin plus 10
                    // upward.
                    _shieldBody.velocity = (_shieldBody.transform.position - origin).normalized * 10 + Vector3.up * 10;
                }

                DamageableCharacter _shieldStats = _shield.GetComponent<DamageableCharacter>();

                if (_shieldStats)
                {
                    _shieldStats.ForceFlash(7, Damageable.DamageType.Standard);
                }

                armorIndex++;
            }
        }
    }

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, Damageable.DamageType type = Damageable.DamageType.Standard, float hitForce = 1)
    {
        base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce);
        popOffArmor(originPos);
        // Always reports the damage as taken, whatever base.ReceiveDamage returned.
        return true;
    }
}
