/*
 * Fires a grappling hook and pulls the player toward whatever it grabs. With enough charge,
 * Release fires a HookshotArrow, pauses player input and passes itself to the arrow through
 * SetMaster. The arrow then reports its first collision through Hit, which either starts a pull
 * toward the contact point or sends the hook back. FixedUpdate recalls the hook once it passes
 * maxPullDistance and, during a pull, turns an attack tap into a dash slash. LateUpdate moves the
 * player from startHookshotPos toward pullTarget, or slides a recalled hook back, and redraws the
 * chain from the left hand to the hook. endPull restores input, the animator and the visuals.
 */
using UnityEngine;

public class Hookshot : _ArrowPower
{
    public float maxPullDistance;
    public float maxPullTime;
    HookshotArrow hookArrow;
    GameObject hookArrowObj;
    bool pullingPlayer;
    Vector3 pullTarget;
    Vector3 startHookshotPos;
    float pullTween;

    /// <summary>
    /// Distance from this object to the hook, as a fraction of maxPullDistance. It is frozen once a
    /// pull or recall starts and scales how long both take, so near grabs finish sooner. For
    /// example, a hook 6 units out with a range of 30 gives 0.2.
    /// </summary>
    float distancePercent;

    LineRenderer chain;

    private IceController iceControl;

    public GameObject chainObject;

    MeshRenderer[] chainMesh;

    /// <summary>
    /// Set only when the grabbed object has a Damageable. While it is set, the pull target follows
    /// that object in x and z.
    /// </summary>
    Transform trackTransform;
    Vector3 anchorPos;

    bool isSlashing;

    Vector3 startPos;

    /// <summary>
    /// Counts FixedUpdate ticks while no hook is active. base.hideMesh runs when it reaches zero,
    /// so showMeshAlways keeps the mesh visible for two physics ticks.
    /// </summary>
    int showMeshTimer;

    /// <summary>
    /// Runs from 1 down to 0 while a missed or recalled hook slides back toward the player.
    /// </summary>
    float recallTween;

    bool willStopAim;

    float slashPullTween;
    bool slashPullingPlayer;

    /// <summary>
    /// Contact point minus the grabbed object's position at the moment of the hit. Adding it back
    /// to the anchor keeps the same spot targeted while the object moves.
    /// </summary>
    Vector3 hookTrackOffset;

    protected override void Start()
	{
		base.Start();
        
        animationName = "Hookshot";

        chain = GetComponentInChildren<LineRenderer>();
        chain.material.SetColor("_Color", color);
        chain.material.SetColor("_EmissionColor", color);

        if(PlayerGlobal.instance)
            iceControl = PlayerGlobal.instance.GetComponent<IceController>();

        chainMesh = chainObject.GetComponentsInChildren<MeshRenderer>();

        // The class overrides hideMesh and showMesh as empty methods, so only calls that go
        // straight to base change the mesh.
        base.hideMesh();
	}

    protected override float getGlowAmount(float c)
    {
        // With zero charge there is no glow at all, rather than whatever the base curve gives at
        // zero.
        if(c <= 0f)
            return 0f;
        return base.getGlowAmount(c);
    }

    public override void Release(Vector3 overrideDirection)
    {
        // Below the threshold nothing is fired and the chain stays off.
        if(charge > minChargeThreshHold)
        {
        chain.enabled = true;
        animator.SetBool("hookshot", true);
        hookArrow = arrowInstance as HookshotArrow;
        hookArrowObj = hookArrow.gameObject;

        base.Release(overrideDirection);

        if(hookArrow)
        {
        if(mesh)
        mesh.enabled = false;

        // Input stays paused until endPull, or the end of a slash pull, unpauses it.
        PlayerGlobal.instance.PauseInput();

        hookArrow.SetMaster(this);
        // Used as the end point of the retract lerp when the hook misses. Hit overwrites it with
        // the player's position at grab time.
        startHookshotPos = PlayerGlobal.instance.transform.position;
        }
        }
    }

    protected override void heldChargeAnimation()
    {
        animator.Play("Arrow", -1, 0);
    }

    protected override void heldStartAnimation()
    {
        if(isAiming) return;
        
        base.heldStartAnimation();
    }

    /// <summary>
    /// Left empty so that base-class calls through the virtual hideMesh and showMesh do nothing
    /// here. The mesh is driven by the base methods, which are called directly.
    /// </summary>
    protected override void hideMesh()
    {
    }

    protected override void showMesh()
    {
    }

    private void FixedUpdate()
    {
        if(hookArrow)
        {
            startPos = hookArrow.startPos;
            float hookDist = Vector3.Distance(hookArrow.transform.position, transform.position);
            // Tracks distance only while the hook is flying, so pull and recall durations use the
            // distance at which the hook grabbed or turned back.
            if(!pullingPlayer && recallTween <= 0f)
            {
                distancePercent = hookDist/maxPullDistance;
            }
            // A hook that reaches full range without grabbing anything starts retracting.
            if(hookDist >= maxPullDistance && !pullingPlayer)
            {
                recallHook();
            }
            if(pullingPlayer)
            {
                if(iceControl)
                    iceControl.SetIsHookShotting();

                // Invulnerability is renewed for 0.1 s on every physics tick, so it runs out
                // shortly after the pull ends.
                PlayerGlobal.instance.SetInvul(0.1f);

                // isSlashing limits this to one DashSlash per pull.
                if(PullingSlashWindowActive() && (Buttons.Tapped("Attack") || Buttons.Tapped("MouseSlash")) && !isSlashing)
                {
                    isSlashing = true;
                    PlayerGlobal.instance.DashSlash(direction);
                }
            }
        }else{
            if(showMeshTimer > 0)
            {
                showMeshTimer--;
                if(showMeshTimer <= 0)
                base.hideMesh();
            }
        }
    }

    protected override void showMeshAlways()
    {
        base.showMesh();
        showMeshTimer = 2;
    }

    private void LateUpdate()
    {
        // While the hook is in flight, the animator is held on the last frame of the Hookshot
        // clip.
        if(hookArrow != null && !pullingPlayer)
        {
            animator.SetBool("stop_arrow", false);
            Debug.Log("Anim");
            animator.Play(animationName, -1, 1f);
            animator.speed = 1f;
        }

        if(pullingPlayer)
        {
            
            // Only x and z follow the anchor, and y stays at player height. anchorPos is refreshed
            // later in this same method, so the target uses the previous frame's anchor.
            if(trackTransform != null)
            {
                pullTarget.x = anchorPos.x + hookTrackOffset.x;
                pullTarget.z = anchorPos.z + hookTrackOffset.z;
            }

            if(!isSlashing)
            {
                animator.Play("Hookshot_fly", -1, 0f);
                animator.speed = 0f;
            }
            
            // Pull duration is maxPullTime times distancePercent. For example, 0.5 × 0.4 takes 0.2
            // s to reach 1. The lerp factor is multiplied by 0.9, so the pull ends 90% of the way
            // to pullTarget.
            pullTween += Time.deltaTime/(maxPullTime * distancePercent);
            PlayerGlobal.instance.PauseInput();
            PlayerGlobal.instance.transform.position = Vector3.Lerp(startHookshotPos, pullTarget, pullTween * 0.9f);
            Debug.Log("startHookshotPos: " + startHookshotPos + " pullTarget: " + pullTarget + " pullTween: " + pullTween + " pPos: " + PlayerGlobal.instance.transform.position);
            
            if(pullTween >= 1f)
            {
                endPull();
            }else if(pullTween > 0.7f && isSlashing)
            {
                endPull();
                PlayerGlobal.instance.SetCoyoteTime(0.25f);
                endPullForSlash(pullTween);
            }
            PlayerGlobal.instance.SetForward(-direction);
        }else if(slashPullingPlayer)
        {
            if(trackTransform != null)
            {
                pullTarget.x = anchorPos.x + hookTrackOffset.x;
                pullTarget.z = anchorPos.z + hookTrackOffset.z;
            }
            // Takes 1.5 times longer than the normal pull and starts from where that pull stopped.
            // endPull has already unpaused input, so input is paused again on every frame until
            // the slash pull finishes.
            slashPullTween += Time.deltaTime/(maxPullTime * 1.5f * distancePercent);
            PlayerGlobal.instance.PauseInput();
            PlayerGlobal.instance.transform.position = Vector3.Lerp(startHookshotPos, pullTarget, slashPullTween * 0.9f);
            
            if(slashPullTween >= 1f)
            {
                PlayerGlobal.instance.UnPauseInput();
                slashPullingPlayer = false;
                slashPullTween = 0f;
            }
        }else if(recallTween > 0f)
        {
            // Retracting takes half the pull time scale. The hook moves from pullTarget toward a
            // point one unit above startHookshotPos as recallTween falls to 0. Once it is there,
            // the hook is destroyed and endPull runs.
            recallTween -= Time.deltaTime/(maxPullTime * distancePercent * 0.5f);
            if(hookArrowObj)
                hookArrowObj.transform.position = Vector3.Lerp(startHookshotPos + Vector3.up, pullTarget, recallTween);

            if(recallTween <= 0f)
            {
                Destroy(hookArrowObj);
                endPull();
            }
        }

        // The chain turns off as soon as the hook object is gone. Because of this, updateChain
        // below only runs while hookArrowObj exists.
        if(hookArrowObj == null)
        {
            chain.enabled = false;
        }else{
            if(trackTransform)
            {
                anchorPos = trackTransform.position;
                // Keeps the hook just below the height it was launched from, even when the grabbed
                // object moves vertically.
                anchorPos.y = startPos.y - 0.25f;

                hookArrowObj.transform.position = anchorPos;
            }
        }

        if(chain.enabled)
        {
            updateChain(leftHandTransform.position, hookArrowObj.transform.position);
        }

        if(glowMaterial)
        {
            glowMaterial.SetFloat("_Glow", getGlowAmount(1f));
            // The cutoff reaches zero at 0.3 charge. For example, a charge of 0.15 gives a cutoff
            // of 0.5, and a charge of 0 gives 1.
            glowMaterial.SetFloat("_Cutoff", 1f - charge / 0.3f);
        }
    }

    public override void HeldNotAiming()
    {
        base.HeldNotAiming();
        if(mesh)
        mesh.enabled = false;
    }

    public bool PullingSlashWindowActive()
    {
        return pullTween >= 0f;
    }

    public override bool IsPullingPlayer()
    {
        // True for the whole hook cycle (flight, chain shown, retract), not only while the player
        // is being moved.
        return chain.enabled || recallTween > 0f || hookArrow != null;
    }

    /// <summary>
    /// Strips the arrow's physics and clears hookArrow so FixedUpdate stops tracking it. The object
    /// stays in hookArrowObj, and LateUpdate slides it back from its current position, which is
    /// stored in pullTarget.
    /// </summary>
    void recallHook()
    {
        Debug.Log("HOOK: Recall: " + pullingPlayer);
        if(hookArrow)
            hookArrow.Recall();
            
        hookArrow = null;

        if(!pullingPlayer)
        {
            SoundEngine.Event("HookShotReturn", gameObject);
        }

        pullTarget = hookArrowObj.transform.position;
        pullingPlayer = false;
        recallTween = 1f;
    }

    public override void StopAim()
    {
        willStopAim = true;
        hideMesh();
        base.StopAim();
    }

    void endPullForSlash(float tween)
    {
        slashPullingPlayer = true;
        slashPullTween = tween;
    }

    /// <summary>
    /// Shared by the end of a pull, a slash break and the end of a retract. It calls base.StopAim
    /// directly, which skips this class's StopAim.
    /// </summary>
    void endPull()
    {
        Debug.Log("Hookshot - end pull");
        PlayerGlobal.instance.UnPauseInput();
        pullingPlayer = false;
        animator.SetTrigger("stop_arrow");
        animator.speed = 1f;

        if(hookArrowObj)
        Destroy(hookArrowObj);

        SoundEngine.Event("HookShotEnd", gameObject);

        isSlashing = false;

        trackTransform = null;

        chain.enabled = false;

        if(mesh)
        mesh.enabled = false;

        base.StopAim();
    }

    public void Hit(Vector3 p, bool canHook = true, Damageable dmg = null)
    {
        // Contacts reported during an active pull are ignored, so a pull is never restarted
        // partway through.
        if(pullingPlayer)
        {
            Debug.Log("Hook hit DUPLICATE");
            return;
        }

        Debug.Log("HOOK HIT: " + canHook + " recallTween " + recallTween + " DamageTarget: " + ((dmg == null) ? "NULL" : dmg.name));
        if(canHook)
        {
            pullingPlayer = true;

            pullTarget = p;

            pullTween = 0f;
            anchorPos = p;

            SoundEngine.Event("HookShotGrab", gameObject);

            if(dmg)
            {
                trackTransform = dmg.transform;
                hookTrackOffset = pullTarget - trackTransform.position;
                anchorPos = trackTransform.position;
                anchorPos.y = startPos.y - 0.25f;
            }

            // Flattening the target to player height keeps the pull horizontal.
            pullTarget.y = PlayerGlobal.instance.transform.position.y;

            HookshotPost post = dmg ? dmg.GetComponent<HookshotPost>() : null;
            if(post != null)
            {
                // A HookshotPost on the grabbed object moves the landing spot by its offset.
                pullTarget += post.offset;
            }

            startHookshotPos = PlayerGlobal.instance.transform.position;
            Vector3 diff = pullTarget - startHookshotPos;
            direction = diff.normalized;
            // Stops one unit short of the target. With the 0.9 lerp factor, a grab 10 units away
            // along x ends about 8.1 units out.
            pullTarget -= direction;

            animator.speed = 1f;

            
        }else{
            SoundEngine.Event("HookShotHit", gameObject);
            recallHook();
        }
    }

    /// <summary>
    /// A no-op, so any base-class call to useCharge has no effect for this weapon.
    /// </summary>
    protected override void useCharge()
    {
        return;
    }

    void OnDestroy()
    {
        animator.SetBool("hookshot", false);
    }

    protected void updateChain(Vector3 p1, Vector3 p2)
    {
        if(chain)
        {
            Vector3 diff = p1 - p2;
            
            chain.SetPosition(0, p1);
            chain.SetPosition(1, p2);

            Debug.Log("Chain: " + p1 + " - " + p2);
            
            // The chain object is stretched along local x to the distance from the hand to the
            // hook, and the texture is tiled by the same amount so the links keep their size. For
            // example, a distance of 5 gives a scale and tiling of 5.
            chainObject.transform.localScale = new Vector3(diff.magnitude, 1f, 1f);

            for(int i=0;i<chainMesh.Length;i++)
            {
                chainMesh[i].material.SetTextureScale("_MainTex", new Vector2(diff.magnitude, 1f));
            }
        }
    }

    public override void CheckUpgrades()
    {
        InventoryItem item = Inventory.instance.GetItem("upgrade_hook");
        // Sets the upgrade flag only when the inventory holds at least one upgrade_hook. This
        // method never clears the flag.
        if(item && item.stackCount > 0)
        {
            hasUpgrade = true;
        }
    }
}
