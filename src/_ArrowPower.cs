/*
 * Base bow power: holds one arrow while a button is held, grows a 0..1 charge, and launches the
 * arrow on release, spending charges from the shared UIArrowChargeBar. Init must run first,
 * because it finds the animator, movement control and bow mesh and creates the glow material that
 * Update, Held and the mesh helpers use; Start then reads save data to size the charge bar. Aiming
 * and StopAim handle the aim phase, Held advances the charge by the fixed time step on each call,
 * and Release or Cancel end it. Update moves the camera, keeps the arrow at the hand and shows or
 * hides the bow. Subclasses replace spawnArrow, shootArrow, lockArrowToHand and the animation
 * hooks.
 */
using UnityEngine;

public class _ArrowPower : MonoBehaviour
{

    public GameObject arrowPrefab;
    /// <summary>
    /// Seconds from zero to full charge before modifiers; CheckUpgrades can lower it to 0.5 for the
    /// bomb power.
    /// </summary>
    public float timeForFullCharge;
    /// <summary>
    /// Seconds for the second charge stage, which only upgraded arrows build after reaching full
    /// charge.
    /// </summary>
    public float timeForSecondaryCharge;
    /// <summary>
    /// Charges spent per shot, and the minimum the bar must hold before an arrow is spawned.
    /// </summary>
    public int requiredCharge = 1;
    /// <summary>
    /// Bar size before the save bonus; Start adds 0 to 2 to it.
    /// </summary>
    public int maxAmmoCharges = 4;
    /// <summary>
    /// A release below this charge destroys the arrow instead of firing it.
    /// </summary>
    public float minChargeThreshHold = 0.2f;

    /// <summary>
    /// Divides every charge rate: a value of 2 makes charging take twice as long.
    /// </summary>
    protected float chargeTimeModifier = 1f;

    protected AnimationCurve cameraCurve;
    protected PlayerCameraFocus focus;
    protected Transform leftHandTransform;
    protected Camera mainCam;
    protected bool playerOwned = true;
    protected Animator animator;
    protected InputLock inputLock;
    protected CharacterMovementControl moveControl;
    protected CameraMovementControl cameraMoveControl;

    public bool cameraShake = true;
    public bool showBowMesh = true;
    /// <summary>
    /// 0..1 while held; 0 means idle, and IsCharging and Update test it for &gt; 0.
    /// </summary>
    protected float charge;
    /// <summary>
    /// 0..1 second stage, advanced only by updateSecondaryCharge.
    /// </summary>
    protected float secondaryCharge;
    protected Vector3 direction;

    protected ArrowBullet arrowInstance;
    /// <summary>
    /// Last fired arrow, its last known position, and a weight counting down from 0.6 that pulls
    /// the camera toward it.
    /// </summary>
    protected Transform trackArrow;
    protected Vector3 trackArrowPos;
    protected float trackTween;

    protected MeshRenderer mesh;
    protected Material glowMaterial;
    /// <summary>
    /// Set by CheckUpgrades or spawnArrow and never reset in this class.
    /// </summary>
    protected bool arrowIsUpgraded;
    protected bool hasUpgrade;

    public bool halfCharges;

    public string wwiseRelease = "ArrowRelease";
    public string wwiseCharge = "ArrowCharge";
    public string wwiseFullCharge = "ArrowFullyCharged";

    public string animationName = "Arrow";

    /// <summary>
    /// 0..1 extra zoom that builds once both charge stages are full.
    /// </summary>
    private float secondZoom;

    /// <summary>
    /// Set when a charge attempt fails for lack of ammo; Held returns early until StopAim or
    /// NotCharging clears it.
    /// </summary>
    private bool noAmmo;
    /// <summary>
    /// Limits the NoCharge sound to one play until the next Release.
    /// </summary>
    private bool noAmmoAlertCooldown;
    /// <summary>
    /// Counts down in Update; while it is positive, Held does nothing and Aiming skips the start
    /// animation.
    /// </summary>
    protected float holdCooldown;

    /// <summary>
    /// Makes the full-secondary effects fire once per arrow and switches the release sound.
    /// </summary>
    private bool maxSecondaryCharge;

    /// <summary>
    /// Aim build-up of up to about 0.3 s; drives the bow fade-in and keeps the mesh visible in
    /// Update while positive.
    /// </summary>
    private float aimCharge;
    protected bool isAiming;
    public Color color;

    public void Init(GameObject playerRoot, AnimationCurve curve, PlayerCameraFocus camFocus, Transform leftHandBone)
    {
        // Runs before the references below are set, so the upgrade flags are ready when charging
        // starts.
        CheckUpgrades();

        cameraCurve = curve;
        focus = camFocus;
        leftHandTransform = leftHandBone;
        moveControl = playerRoot.GetComponent<CharacterMovementControl>();
        animator = playerRoot.GetComponentInChildren<Animator>();

        mesh = GetComponentInChildren<MeshRenderer>();
        // Renderer.material returns this renderer's own material instance, so the glow changes
        // affect only this bow.
        glowMaterial = mesh.material;
        glowMaterial.SetColor("_Color", color);
        glowMaterial.SetFloat("_Glow", 1f);

        // The bow starts hidden until aiming or charging shows it.
        hideMesh();
    }

    public virtual bool IsPullingPlayer()
    {
        return false;
    }

    /// <summary>
    /// Upgrades count only with a positive stack; the bomb speed-up applies only when animationName
    /// is Arrow_bomb.
    /// </summary>
    public virtual void CheckUpgrades()
    {
        // Check for upgrades
        InventoryItem upgrade = Inventory.instance.GetItem("upgrade_arrow");

        if (upgrade && upgrade.stackCount > 0)
        {
            arrowIsUpgraded = true;
        }

        InventoryItem bombUpgrade = Inventory.instance.GetItem("upgrade_bomb");

        if (bombUpgrade && bombUpgrade.stackCount > 0 && animationName == "Arrow_bomb")
        {
            timeForFullCharge = 0.5f;
        }
    }

    private bool isArrowUpgraded()
    {
        // Only the plain Arrow power can take the weapon switcher's arrows upgrade.
        return (animationName == "Arrow" && WeaponSwitcher.instance && WeaponSwitcher.instance.IsUpgraded("arrows"));
    }

    protected virtual void Start()
    {

        cameraMoveControl = CameraMovementControl.instance;
        // Needs CameraMovementControl.instance to exist when Start runs.
        mainCam = CameraMovementControl.instance.GetComponentInChildren<Camera>();

        // Check for increased amount
        int amount = GameSave.GetSaveData().GetCountKey("extra_arrow_charges");

        // The save bonus is clamped to 0..2, e.g. a stored 5 adds only 2, giving 6 charges with
        // the default 4.
        if (amount < 0) amount = 0;
        if (amount > 2) amount = 2;

        maxAmmoCharges += amount;

        // Only a player-owned power builds the shared bar.
        if (playerOwned && UIArrowChargeBar.instance)
        {
            UIArrowChargeBar.instance.CreateBar(maxAmmoCharges, requiredCharge, halfCharges);
        }

    }

    public bool IsCharging()
    {
        return charge > 0f;
    }

    /// <summary>
    /// Pushes the arrow forward by the charge, up to one unit at full charge, plus 0.1 up.
    /// </summary>
    protected virtual void lockArrowToHand()
    {

        if (arrowInstance && leftHandTransform)
        {
            // Lock the arrow to the hand bone for now
            arrowInstance.transform.position = leftHandTransform.position + transform.forward * charge + (Vector3.up * 0.1f);
        }
    }

    protected virtual void Update()
    {
        if (charge >= 1f && secondaryCharge >= 1f)
        {
            // Climbs at 10 per second (full in 0.1 s) only while both stages are full, and snaps
            // to 0 otherwise.
            if (secondZoom < 1f)
            {
                secondZoom += Time.deltaTime * 10f;
            }
            if (secondZoom > 1f) secondZoom = 1f;
        }
        else
        {
            secondZoom = 0f;
        }

        if (holdCooldown > 0f) holdCooldown -= Time.deltaTime;

        lockArrowToHand();

        // ============================
        // TRACK ARROW UPDATE
        // ============================
        if (trackTween > 0f)
        {
            // Only if not null either!
            if (trackArrow)
            {
                // Keeps the last position once the arrow is gone, so the pull keeps a fixed target
                // while it fades.
                trackArrowPos = trackArrow.position;
            }

            if (cameraShake)
            {
                cameraMoveControl.SetAdditiveFocusPoint(trackArrowPos, trackTween);
            }

            // 0.6 at 4 per second lasts about 0.15 s.
            trackTween -= Time.deltaTime * 4f;
        }

        // ============================
        // AIM ARROW OUT TO ARROW
        // ============================
        if (charge > 0f)
        {
            // Default to fully charged
            bool charged = (charge >= 1f);


            // Enable the mesh if it isn't already
            if (charge > 0f)
            {
                showMesh();
                glowMaterial.SetFloat("_Cutoff", 0f);
            }

            if (cameraCurve != null)
            {
                float power = charge;
                if (aimCharge > 0f)
                {
                    // Blends aim and charge: with aimCharge 0.3 and charge 0.5, power is 0.3 + 0.5
                    // * 0.7 = 0.65, so charging continues the camera push from where aiming left
                    // it.
                    power = aimCharge + charge * (1f - aimCharge);
                }

                float amount = cameraCurve.Evaluate(power);
                float outAmount = cameraCurve.Evaluate(charge);


                if (arrowIsUpgraded)
                {
                    // Upgraded arrows move the camera faster as secondZoom rises, up to 12 instead
                    // of 8.
                    focus.MoveTo(moveControl.GetInputVector().normalized, amount, 8f + secondZoom * 4f);
                }
                else
                {
                    focus.MoveTo(moveControl.GetInputVector().normalized, amount, 8f);
                }

                // Fake a zoom in with the FOV!
                if (arrowIsUpgraded)
                {
                    FovZoom.instance.ResetZoom();
                    FovZoom.instance.ZoomTemp(0.05f * secondZoom, 0.1f);
                }
            }
        }
        else if (aimCharge <= 0f)
        {
            hideMesh();
        }
    }

    protected virtual void hideMesh()
    {
        glowMaterial.SetFloat("_Cutoff", 1.1f);

        mesh.enabled = false;
    }

    protected virtual void showMesh()
    {
        // showBowMesh lets a power keep the bow hidden while charging.
        mesh.enabled = showBowMesh;
    }

    /// <summary>
    /// Aims along the normalized movement input; without a movement control it aims opposite the
    /// arrow's forward, which needs a live arrowInstance.
    /// </summary>
    public void Release()
    {
        if (moveControl)
        {
            Release(moveControl.GetInputVector().normalized);
        }
        else
        {
            Release(-arrowInstance.transform.forward);
        }
    }

    /// <summary>
    /// Fires only while charging; charge is reset after shootArrow so subclasses still see the
    /// final charge, then the animation and camera focus are restored.
    /// </summary>
    public virtual void Release(Vector3 overrideDirection)
    {
        // Re-arms the no-ammo sound for the next failed charge.
        noAmmoAlertCooldown = false;
        if (charge > 0f)
        {
            SoundEngine.Event("ArrowChargeEnd", gameObject);
            direction = overrideDirection;

            if (cameraShake)
            {
                cameraMoveControl.trackLerpSpeed = 8f;
            }

            shootArrow();
            charge = 0f;

            if (animator)
            {
                animator.SetTrigger("stop_arrow");
                animator.speed = 1f;
            }

            if (focus)
            {
                focus.Reset();
            }
        }
    }

    /// <summary>
    /// Ends the charge without firing: resets charge, animation and focus, and destroys any held
    /// arrow without spending ammo.
    /// </summary>
    public virtual void Cancel()
    {
        if (cameraShake)
        {
            cameraMoveControl.trackLerpSpeed = 8f;
        }

        charge = 0f;

        if (animator)
        {
            animator.SetTrigger("stop_arrow");
            animator.speed = 1f;
        }

        if (focus)
        {
            focus.Reset();
        }

        if (arrowInstance)
        {

            Destroy(arrowInstance.gameObject);

            SoundEngine.Event("ArrowChargeEnd", gameObject);
        }
    }

    /// <summary>
    /// Hook called on every Held step; empty here.
    /// </summary>
    protected virtual void showMeshAlways()
    {
    }

    /// <summary>
    /// Without ammo this still animates and charges about six times as fast, but stops at 0.4,
    /// restarts the animation and sets noAmmo so later calls return early.
    /// </summary>
    public virtual void Held()
    {
        if (noAmmo) return;
        if (holdCooldown > 0f) return;

        // A missing bar counts as no ammo.
        bool enoughCharge = (UIArrowChargeBar.instance && UIArrowChargeBar.instance.GetChargeCount() >= requiredCharge);

        if (cameraShake)
        {
            if (cameraMoveControl != null)
            {
                cameraMoveControl.trackLerpSpeed = 6f;
            }
        }

        // Only start charging if there is actually aena to spend...
        if (enoughCharge && charge <= 0f)
        {
            spawnArrow();
        }

        // Always animate...
        heldChargeAnimation();

        float chargedSpeedMod = 1f;
        if (EnchantController.instance)
            chargedSpeedMod = EnchantController.instance.ArrowChargeTime(1f);

        showMeshAlways();

        float upgradeMod = 1f;
        if (arrowIsUpgraded)
        {
            // Dividing by 0.75 makes upgraded arrows charge 1/0.75 ≈ 1.33 times as fast.
            upgradeMod = 0.75f;
        }

        // With timeForFullCharge 1, all factors 1 and a 0.02 s fixed step, each call adds 0.02, so
        // 50 calls reach full charge.
        charge += Time.fixedDeltaTime / (timeForFullCharge * chargeTimeModifier * chargedSpeedMod * Inventory.GetDexterityModifier() * upgradeMod);

        if (!enoughCharge)
        {
            charge += Time.fixedDeltaTime / (timeForFullCharge * chargeTimeModifier * chargedSpeedMod * Inventory.GetDexterityModifier()) * 5f;

            if (charge > 0.4f)
            {
                charge = 0.4f;
                animator.Play(animationName, -1, 0f);

                if (cameraShake)
                {
                    if (cameraMoveControl != null)
                    {
                        cameraMoveControl.trackLerpSpeed = 8f;
                    }
                }

                if (!noAmmo)
                {
                    noAmmo = true;
                    if (!noAmmoAlertCooldown)
                    {
                        SoundEngine.Event("NoCharge", gameObject);
                    }
                    noAmmoAlertCooldown = true;
                }
            }
        }

        // Arrow is now fully charged
        if (charge > 1f)
        {
            // FullyCharged runs on every call that pushes charge past 1 again, not only the first.
            if (arrowInstance)
            {
                arrowInstance.FullyCharged(wwiseFullCharge);
            }

            charge = 1f;
            if (arrowInstance)
            {
                arrowInstance.SetPowerCharge(charge);
            }

            // Increase glow
            glowMaterial.SetFloat("_Glow", getGlowAmount(charge));

            // Only update the secondary charge if we're able - eg: we switched upgrade modes!
            if (arrowIsUpgraded)
            {
                updateSecondaryCharge();
            }
        }
        else
        {
            if (arrowInstance)
            {
                if (charge > minChargeThreshHold)
                {
                    // Called on every step above the threshold, not just once.
                    arrowInstance.MinCharged("");
                }
                arrowInstance.SetPowerCharge(charge);

                glowMaterial.SetFloat("_Glow", getGlowAmount(charge));
            }
        }
    }

    /// <summary>
    /// Uses the same rate formula as the main charge, with timeForSecondaryCharge and the 0.75
    /// factor; maxSecondaryCharge keeps the arrow effect and glow at 1 from firing more than once.
    /// </summary>
    private void updateSecondaryCharge()
    {
        float chargedSpeedMod = 1f;
        if (EnchantController.instance)
            chargedSpeedMod = EnchantController.instance.ArrowChargeTime(1f);

        secondaryCharge += Time.fixedDeltaTime / (timeForSecondaryCharge * chargeTimeModifier * chargedSpeedMod * Inventory.GetDexterityModifier() * 0.75f);
        if (secondaryCharge >= 1f)
        {
            secondaryCharge = 1f;
            if (!maxSecondaryCharge)
            {
                maxSecondaryCharge = true;
                if (arrowInstance)
                {
                    arrowInstance.FullySecondaryCharged("ArrowFullyCharged_Upgrade");
                }

                glowMaterial.SetFloat("_Glow", getGlowAmount(2f));
            }
        }
    }

    /// <summary>
    /// Scrubs the animation to the charge fraction with speed 0, so the pose follows charge instead
    /// of time.
    /// </summary>
    protected virtual void heldChargeAnimation()
    {

        // Arrow charging anim!
        if (animator)
        {
            animator.SetBool("stop_arrow", false);
            animator.Play(animationName, -1, charge);
            animator.speed = 0f;
        }
    }

    /// <summary>
    /// Restarts the animation at its first frame; Aiming calls it on each step while holdCooldown
    /// is not positive.
    /// </summary>
    protected virtual void heldStartAnimation()
    {
        animator.Play(animationName, -1, 0f);
    }

    public virtual void HeldNotAiming()
    {
    }

    /// <summary>
    /// Glow is 1 below the threshold, 4 from the threshold up to full, and 2 at full; e.g.
    /// threshold 0.2 and charge 0.5 gives 4.
    /// </summary>
    protected virtual float getGlowAmount(float c)
    {
        if (c >= 1f)
        {
            return 2f;
        }
        else if (c >= minChargeThreshHold)
        {
            return 4f;
        }

        return 1f;
    }

    /// <summary>
    /// Builds aimCharge by the fixed step until it passes 0.3; the bow fades in as the cutoff falls
    /// from 1 to 0, e.g. aimCharge 0.15 gives 0.5.
    /// </summary>
    public void Aiming()
    {
        showMesh();

        if (aimCharge < 0.3f)
        {
            aimCharge += Time.fixedDeltaTime;
        }

        if (aimCharge > 0f)
        {

            // Start aiming anim if not already
            if (holdCooldown <= 0f)
            {
                heldStartAnimation();
            }

            // stop_arrow is cleared once per aim, when aiming starts.
            if (!isAiming)
            {
                animator.SetBool("stop_arrow", false);
                isAiming = true;
            }

            glowMaterial.SetFloat("_Cutoff", 1f - (aimCharge / 0.3f));
            glowMaterial.SetFloat("_Glow", getGlowAmount(0f));

            if (cameraCurve != null)
            {
                float outAmount = cameraCurve.Evaluate(aimCharge);

                focus.MoveTo(moveControl.GetInputVector().normalized, outAmount, 8f);
            }
        }
    }

    /// <summary>
    /// Decays aimCharge at four times the rate it builds; when it reaches zero the cutoff is set to
    /// 1.1, and the next call pins it to 0.
    /// </summary>
    public virtual void StopAim()
    {
        // Lets a new attempt retry after a no-ammo failure.
        noAmmo = false;
        isAiming = false;
        if (aimCharge > 0f)
        {
            glowMaterial.SetFloat("_Cutoff", 1.1f - (aimCharge / 0.3f));
            animator.SetTrigger("stop_arrow");
            animator.SetBool("arrow_idle", false);

            aimCharge -= Time.fixedDeltaTime * 4f;
            if (aimCharge <= 0f)
            {
                glowMaterial.SetFloat("_Cutoff", 1.1f);
            }

            focus.Reset();
        }
        else
        {
            aimCharge = 0f;
        }
    }

    public void NotCharging()
    {
        // Clears only the no-ammo flag, leaving aim state alone.
        noAmmo = false;
    }

    public void SetColor(Color c)
    {
        color = c;
        // May run before Init creates the material; Init applies the stored color then.
        if (glowMaterial)
        {
            glowMaterial.SetColor("_Color", color);
        }
    }

    /// <summary>
    /// Parents the new arrow to this power, and lockArrowToHand then keeps it at the hand; upgraded
    /// arrows also restart the secondary stage.
    /// </summary>
    protected virtual void spawnArrow()
    {
        // Spawn the prefab
        SoundEngine.Event(wwiseCharge, gameObject);
        GameObject o = Instantiate(arrowPrefab, leftHandTransform.position, transform.rotation) as GameObject;
        o.transform.SetParent(transform);

        // Get the arrow instance
        arrowInstance = o.GetComponent<ArrowBullet>();
        arrowInstance.SetColor(color);

        // Check for upgraded arrows
        if (isArrowUpgraded())
        {
            arrowIsUpgraded = true;
            secondaryCharge = 0f;
            maxSecondaryCharge = false;
        }
    }

    /// <summary>
    /// Below the threshold the arrow is destroyed and nothing is spent; otherwise it is unparented
    /// and fired at power 1 whatever the charge, requiredCharge is spent, and the camera follows
    /// it. arrowInstance is cleared in both cases so Update stops moving it.
    /// </summary>
    protected virtual void shootArrow()
    {
        if (arrowInstance)
        {
            // Cancel if charge is lower then threshhold
            if (charge < minChargeThreshHold)
            {
                Destroy(arrowInstance.gameObject);
            }
            else
            {
                if (maxSecondaryCharge)
                {
                    SoundEngine.Event("ArrowRelease_Upgrade", gameObject);
                }
                else
                {
                    SoundEngine.Event(wwiseRelease, gameObject);
                }
                // Send the arrow off
                arrowInstance.transform.SetParent(null);
                if (charge < 0.5f) charge = 0.5f;
                arrowInstance.Shoot(direction, 1f);
                useCharge();

                // Track the arrow a bit longer
                trackArrow = arrowInstance.transform;
                trackArrowPos = trackArrow.position;
                trackTween = 0.6f;
            }

            arrowInstance = null;
        }

    }

    /// <summary>
    /// Only a player-owned power spends from the shared bar.
    /// </summary>
    protected virtual void useCharge()
    {
        if (playerOwned && UIArrowChargeBar.instance)
            UIArrowChargeBar.instance.LoseCharge(requiredCharge);
    }


    /// <summary>
    /// Used as a divisor in every charge rate formula.
    /// </summary>
    public void SetChargeTimeModifier(float value)
    {
        chargeTimeModifier = value;
    }

    public ArrowBullet GetArrowInstance()
    {
        return arrowInstance;
    }
}
