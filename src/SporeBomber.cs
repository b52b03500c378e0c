/*
 * Runs a spore-throwing enemy that reacts only when hit while the player is within 36 units. A
 * qualifying hit sets angry, plays the explode animation, flashes, and starts a curve-shaped turn
 * toward the hit origin. While angry, the _Fade value rises. The animation's Anim_ShootSpore event
 * throws a HurlPot spore at the player and clears angry, after which _Fade falls again. Hits are
 * ignored until that throw clears angry.
 */
using UnityEngine;

public class SporeBomber : DamageableCharacter
{
    public GameObject sporePrefab;
    public float fadeInTime;
    public float fadeOutTime;
    SkinnedMeshRenderer[] renderers;

    Vector3 scale;

    float fScale;
    float timer;

    HurlPot theSpore;

    Animator anim;

    MaterialPropertyBlock _propBlock;

    float fade;
    float angle;
    float startAngle;
    float targetAngle;
    /// <summary>
    /// Starting at 1 means no rotation runs until the first qualifying hit resets it to 0.
    /// </summary>
    float angleTween = 1;
    bool angry;
    // Start is called before the first frame update
    protected override void Start()
    {

        base.Start();
        renderers = GetComponentsInChildren<SkinnedMeshRenderer>();

        anim = GetComponent<Animator>();
        _propBlock = new MaterialPropertyBlock();
        angle = transform.rotation.eulerAngles.y;
    }

    public AnimationCurve angleCurve;

    void updateRotation()
    {
        if (angleTween < 1)
        {
            Debug.Log("Angle: " + angle);

            // The turn uses fadeInTime as its duration, so the turn and the fade-in take the same
            // time.
            angleTween += Time.deltaTime / fadeInTime;

            float rotationEvaluated = angleCurve.Evaluate(angleTween);
            // The endpoints stay fixed while the curve shapes progress. LerpAngle takes the short
            // arc, so going from 350 to 10 passes through 0.
            angle = Mathf.LerpAngle(startAngle, targetAngle, rotationEvaluated);

            transform.rotation = Quaternion.Euler(0, angle, 0);
        }
    }

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1)
    {
        // The range test uses the player's position, not the origin of the hit.
        if (!angry && Vector3.Distance(PlayerGlobal.instance.transform.position, transform.position) < 36)
        {
            SoundEngine.Event("SporeBomberHit", gameObject);
            angry = true;
            // The base receives zero damage and zero poise, with this object's own position as
            // both origin and hit point in place of the real ones.
            base.ReceiveDamage(0, 0, transform.position, transform.position, DamageType.Standard, 1);
            anim.SetTrigger("explode");
            // Snapshot of the current yaw so the curve interpolates from a fixed start.
            angleTween = 0; startAngle = angle;
            Vector3 dirToTarget = originPos - transform.position;
            dirToTarget.Normalize();
            // Target yaw points at the hit origin, using the same Atan2(x, z) convention, where 0
            // is +Z.
            targetAngle = Mathf.Atan2(dirToTarget.x, dirToTarget.z) * Mathf.Rad2Deg;
            Debug.Log("Angle: " + angle + " end?: " +targetAngle);
            flash(0.05f, maxFlashes);
            return true;
        }
        // Hits that are out of range, or that land while already angry, are reported as not
        // received.
        return false;
    }

    void updateMaterial(float tween)
    {
        for(int i = 0; i < renderers.Length; i++)
        {
            renderers[i].GetPropertyBlock(_propBlock);
            _propBlock.SetFloat("_Fade", tween);
            renderers[i].SetPropertyBlock(_propBlock);

        }
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
        updateRotation();
        if (angry)
        {
            if (fade < 1)
            {
                // fade can overshoot 1 by one frame's step and is not clamped on this side.
                fade += Time.deltaTime / fadeInTime;
            }
            updateMaterial(fade);
        }
        else
        {
            if (fade > 0)
            {
                fade -= Time.deltaTime / fadeOutTime;
                // Clamping to 0 stops the material writes once fully faded.
                if(fade < 0)
                {
                    fade = 0;
                }
                updateMaterial(fade);
            }
        }

    }

    public void Anim_ShootSpore()
    {
        shoot();
    }

    void shoot()
    {
        SoundEngine.Event("SporeBomberFire");
        ScreenShake.ShakeXY(4, 10, 8);

        GameObject spor = Instantiate(sporePrefab, transform.position + Vector3.up, Quaternion.identity);
        theSpore = spor.GetComponent<HurlPot>();
        // angry is cleared here even if the spawned prefab has no HurlPot, so the enemy can react
        // to the next hit.
        angry = false;
        if (theSpore)
        {
            theSpore.ThrowAt(PlayerGlobal.instance.transform.position);
        }
    }
}
