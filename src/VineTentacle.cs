/*
 * Controls one vine tentacle. Its animator runs slam and root actions, and the callbacks mark
 * impacts and the rooted flag. Being hit swaps in injuredMaterial, but FixedUpdate clears the
 * injury on any step the vine is not rooted, so it holds only while rooted. Generate prepares the
 * bone chain so hits on any segment reach GetInjured.
 */
using UnityEngine;

public class VineTentacle : MonoBehaviour {
    public Transform rotationRoot;
    public float rotationSpeed = 1f;
    
    public float aimingTime = 2f;
    public Transform startSegment;
    public Material[] injuredMaterial;
    private Material[] baseMaterial;

    private float oldAngle;
    private float aimingTimer;
    private bool isRooted;
    private bool injured;

    private SkinnedMeshRenderer mRend;

    private Animator anim;

    void Start () {
        anim = GetComponent<Animator>();
        mRend = GetComponentInChildren<SkinnedMeshRenderer>();
        // Only the first material is saved, so UnInjure restores a one-material array.
        baseMaterial = new Material[1];
        baseMaterial[0] = mRend.materials[0];
    }
	
	void FixedUpdate () {
		if (!isRooted && IsInjured())
        {
            UnInjure();
        }
	}

    void updateAim() {
        Vector3 dir = rotationRoot.position - PlayerGlobal.instance.transform.position;
        // The yaw is Atan2(x, z) of the player-to-root direction minus the vine's own local yaw.
        // LerpAngle then moves along the shorter arc by rotationSpeed×dt per step.
        float angleY = (Mathf.Atan2(dir.x,dir.z) * Mathf.Rad2Deg) - transform.localRotation.eulerAngles.y;

        oldAngle = rotationRoot.localRotation.eulerAngles.y;

        rotationRoot.localRotation = Quaternion.Euler(0f, Mathf.LerpAngle(oldAngle, angleY, rotationSpeed * Time.fixedDeltaTime), 0f);
    }

    public void StartAttack() {
        SoundEngine.Event("PlantVineSlamPrep", gameObject);
        anim.SetTrigger("attack");
    }

    public void VineSlamImpact() {
		SoundEngine.Event("PlantVineSlamHit", gameObject);
        ScreenShake.ShakeXY(5f, 20f, 12, 0f);
    }

    public void StartRoot() {
        anim.SetTrigger("root");
        
    }

    public void EndRoot() {
        anim.SetTrigger("endroot");
        // The rooted flag drops at once, so the next FixedUpdate clears any injury.
        isRooted = false;
    }

    public void RootImpact() {
        ScreenShake.ShakeXY(5f, 20f, 20, 0f);
        // The flag is set at impact, not when StartRoot is called.
        isRooted = true;
    }

    public bool IsRooted() {
        return isRooted;
    }

    public void UnRoot() {

    }
    public void Generate() {
        addSegment(startSegment, 0);
    }

    /// <summary>
    /// This follows only the first child of each bone. count is incremented before the check, so at
    /// most 31 bones are set up: the start bone and 30 below it.
    /// </summary>
    void addSegment(Transform s, int count) {
        TentacleSegment seg = s.gameObject.GetComponent<TentacleSegment>();
        if (seg != null) {
            // Existing components are destroyed immediately, so running Generate again replaces
            // them rather than stacking duplicates.
            DestroyImmediate(seg);
        }
        seg = s.gameObject.AddComponent<TentacleSegment>();
        seg.parentTentacle = this;
        CapsuleCollider col = s.gameObject.GetComponent<CapsuleCollider>();
        if(col != null) {
            DestroyImmediate(col);
        }
        col = s.gameObject.AddComponent<CapsuleCollider>();
        col.height = 2f;
        // Direction 0 lays the 2-unit capsule along the bone's local X axis.
        col.direction = 0;
        count++;
        if(count > 30) {
            return;
        }
        if(s.childCount > 0) {
            addSegment(s.GetChild(0), count);
        }
    }

    public void GetInjured() {
        // The guard makes the material swap and sound happen once per injury.
        if (!injured) {
            injured = true;
            mRend.materials = injuredMaterial;
            SoundEngine.Event("PlantLegHit", gameObject);
        }
    }

    public void UnInjure() {
        injured = false;
        mRend.materials = baseMaterial;
    }

    public bool IsInjured() {
        return injured;
    }

    public void GentleSwing() {
        SoundEngine.Event("PlantVineMovement", gameObject);
    }
}
