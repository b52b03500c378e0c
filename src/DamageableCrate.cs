/*
 * Treats each entry of mesh as one health stage. Health starts at the mesh count and only the
 * first mesh is shown; each accepted hit hides the current mesh and reveals the next.
 */
using UnityEngine;

public class DamageableCrate : DamageableCharacter
{
    int meshIndex;

    protected override void Start()
    {
        base.Start();
        maxHealth = mesh.Length;
        currentHealth = maxHealth;

        for (int x = 1; x < mesh.Length; x++)
            mesh[x].enabled = false;
    }

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1)
    {
        if (meshIndex >= mesh.Length || !base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce))
            return false;

        mesh[meshIndex].enabled = false;
        meshIndex++;

        if (meshIndex < mesh.Length)
        {
            mesh[meshIndex].enabled = true;
            return true;
        } else
        {
            // On the last stage no mesh is left visible and false is returned. After that, the
            // index check refuses every further hit.
            return false;
        }
    }
}
