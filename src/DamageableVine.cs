/*
 * A vine limb with its own hit counter, separate from any shared health. While its take-damage
 * window is open, each accepted hit costs one vine point. When the points run out it marks itself
 * broken, turns grey and tells its ForestMother master which side broke. A second window, set
 * through SetDoDamage, damages the player and reports each hit to the master. Crack shading
 * follows the master's health fraction. Generate walks the first-child chain of segments, swapping
 * particle children for fresh prefab instances.
 */
using UnityEngine;

public class DamageableVine : DamageableCharacter
{
	public ForestMother master;
	public float maxVineHP;
	public bool right;
	public GameObject particlePrefab;
	private float vineHp;
	private ParticleSystem[] particles;
	private bool broken;
	private bool doDamage;
	private bool takeDamage;
	private bool inside;
	private Damageable fromVine;

	// Start is called before the first frame update
	protected override void Start()
	{
		base.Start();
		// The counter starts full and is refilled when the vine breaks, so the next window starts
		// again from maxVineHP.
		vineHp = maxVineHP;
		particles = GetComponentsInChildren<ParticleSystem>();
		// White means intact; Update greys this material every frame while broken is set.
		baseMaterial[0].color = new Color(1, 1, 1, 1);
	}

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1)
    {
	    // Hits outside the take-damage window, or after breaking, are ignored but still return
	    // true.
	    if (takeDamage && !broken)
	    {
		    base.ReceiveDamage(dmg, poiseDmg, originPos, hitPos, type, hitForce);
		    // Each accepted hit costs one point whatever dmg is, so maxVineHP 3 breaks on the
		    // third hit.
		    applyHealthChange(1);
		    vineHp--;
		    if (vineHp <= 0)
		    {
			    broken = true;
			    master.VineBroke(right);
			    vineHp = maxVineHP;
		    }
	    }
	    return true;
    }

    // Update is called once per frame
    protected override void Update()
    {
	    base.Update();
	    if (broken)
	    {
		    baseMaterial[0].color = new Color(0.5f, 0.5f, 0.5f, 1);
	    }
    }

    public void SetDoDamage(bool state)
    {
	    doDamage = state;
	    // If the window opens while a contact is already recorded, the damage lands now rather
	    // than waiting for the next HandleCollision call.
	    if (doDamage && inside)
	    {
		    invokeDmg();
	    }
    }
    
    public void SetTakeDamage(bool state)
    {
	    takeDamage = state;
	    // Closing the window repairs the vine: broken is cleared and the colour reset, while
	    // vineHp keeps its current count.
	    if (!takeDamage)
	    {
		    broken = false;
		    baseMaterial[0].color = new Color(1, 1, 1, 1);
	    }
    }

    public override void HandleCollision(Collider col, Damageable from)
    {
	    // Kept so invokeDmg can use this object's position as the damage origin.
	    fromVine = from;
	    inside = true;
	    if (doDamage)
	    {
		    invokeDmg();
	    }
    }
    
    public override void HandleTriggerExit(Collider col, Damageable from)
    {
	    inside = false;
    }

    private void invokeDmg()
    {
	    // The target is always the global player, whatever object triggered the collision.
	    var dmgTarget = PlayerGlobal.instance.GetComponent<Damageable>();
	    if (dmgTarget)
	    {
		    dmgTarget.ReceiveDamage(1, 5, fromVine.transform.position, dmgTarget.transform.position, Damageable.DamageType.Standard);
	    }
	    // The master is told even when the player has no Damageable.
	    master.VineDidDamage();
    }

    public void BurstParticles(float chance = 1)
    {
	    // Each child system emits one particle with probability chance; 1 fires all of them, 0
	    // fires none.
	    for (int i = 0; i < particles.Length; i++)
	    {
		    if (Random.Range(0f, 1f) < chance)
		    {
			    particles[i].Emit(1);
		    }
	    }
    }

    public void Generate()
    {
	    Debug.Log("Build vines");
	    int count = 0;
	    if (transform.childCount > 0)
	    {
		    addSegment(transform.GetChild(0), count);
	    }
    }

    private void addSegment(Transform s, int count)
    {
	    // Particle objects already on this segment are removed before a new one is added.
	    foreach (Transform t in s)
	    {
		    if (t.GetComponent<ParticleSystem>())
		    {
			    DestroyImmediate(t.gameObject);
		    }
	    }
	    count++;
	    // Caps the chain at 200 segments.
	    if (count > 200)
	    {
		    return;
	    }
	    // Recursion comes first, so the deepest segment gets its particle instance first; the new
	    // instance is added after the removal loop, so it survives this pass.
	    if (s.childCount > 0)
	    {
		    addSegment(s.GetChild(0), count);
	    }
	    Instantiate(particlePrefab, s);
	    Debug.Log("]" + s.name + "[ Build vine: " + count);
    }

    protected override void setCrackAmount(float c)
    {
	    // The argument is ignored; cracks are one minus the master's health fraction, e.g. master
	    // at 0.25 gives 0.75, and no master gives 0.
	    float health = 1;
	    if (master)
	    {
		    health = master.GetCurrentHealthPercent();
	    }
	    base.setCrackAmount(1-health);
    }

    protected override void updateCracks()
    {
	    if (baseMaterial.Length > 0)
	    {
		    float health = 1;
		    if (master)
		    {
			    health = master.GetCurrentHealthPercent();
		    }

		    for (int i = 0; i < baseMaterial.Length; i++)
		    {
			    // Empty material slots are skipped.
			    if (baseMaterial[i])
			    {
				    baseMaterial[i].SetFloat("_Cracked", 1-health);
			    }
		    }
	    }
    }
}
