/*
 * A web that only fire damage can remove. A fire hit records the hit point, unlocks an attached
 * key and starts a burn debuff. FixedUpdate then advances a burn value that drives shader
 * properties through a property block, disables the collider after 0.3 seconds and destroys the
 * object after five. Webs whose key is already unlocked are destroyed at Start, and the shine can
 * stay hidden until the fire unlock is in the save data.
 */
using UnityEngine;

[RequireComponent(typeof(Damageable))]
public class Cobweb : Damageable
{
    MeshRenderer mesh;
    MaterialPropertyBlock _propBlock;

    bool burned;
    Vector3 burnImpact;

    float burnValue;

    public float maxBurnSize = 5f;

    Collider col;
    public AnimationCurve burnCurve;

    BaseKey theKey;

    BurnDebuff burnDebuff;

    Shine theShine;
    public bool onlyShineWhenHavePower;
    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        _propBlock = new MaterialPropertyBlock();
        col = GetComponent<Collider>();
        mesh = GetComponent<MeshRenderer>();
        // Pushes a burn value of zero so the shader starts in its unburnt state before any hit.
        burn(transform.position, 0);
        theKey = GetComponent<BaseKey>();
        if (theKey != null && theKey.IsUnlocked())
        {
            Destroy(gameObject);
        }
        burnDebuff = GetComponentInChildren<BurnDebuff>();
        theShine = GetComponent<Shine>();
        if (theShine && onlyShineWhenHavePower && !GameSave.GetSaveData().IsKeyUnlocked("unlocked_fire"))
        {
            theShine.enabled = false;
        }
    }

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1)
    {
        if (!burned)
        {
            if (type == DamageType.Fire)
            {
                SoundEngine.Event("Burn", gameObject);
                burned = true;
                burnImpact = hitPos;
                if (theKey)
                {
                    theKey.Unlock();
                }
                if (burnDebuff)
                {
                    burnDebuff.Init(this);
                }
            }
        }
        return true;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if (burned)
        {
            // During the first second the curve shapes the value. After that the raw value, now
            // above 1, goes straight to the shader until destruction at 5.
            if (burnValue < 1)
            {
                burn(burnImpact, burnCurve.Evaluate(burnValue));
            }
            else
            {
                burn(burnImpact, burnValue);
            }
            burnValue += Time.fixedDeltaTime;
            // Checking col.enabled makes the collider switch-off and the BurnEnd sound happen only
            // once.
            if (burnValue > 0.3f && col && col.enabled)
            {
                col.enabled = false;
                SoundEngine.Event("BurnEnd", gameObject);
            }
            if (burnValue >= 5)
            {
                Destroy(gameObject);
            }
        }

    }

    void burn(Vector3 point, float value)
    {
        // The block is read from the renderer first, so properties already set on it are kept when
        // it is written back.
        mesh.GetPropertyBlock(_propBlock);
        _propBlock.SetVector("_BurnPoint", point);
        _propBlock.SetFloat("_BurnValue", value);
        _propBlock.SetFloat("_BurnSize", maxBurnSize);
        mesh.SetPropertyBlock(_propBlock);
    }
}
