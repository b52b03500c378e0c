/*
 * Drives the offhand bow. It spawns the equipped bow prefab under the animation object and, each
 * physics step, uses the aim buttons and player state to aim, charge, release or cancel through
 * the bow's _ArrowPower. While aiming it grows a crosshair, zeroes velocity, stops slashes and
 * blocks PlayerInputControl movement for that step; when aiming stops, the crosshair shrinks and
 * then hides. A grounded-time buffer keeps aiming available for a short time after leaving the
 * ground. Mouse shots release toward the cursor, while other releases pass no direction.
 */
using UnityEngine;

public class WeaponOffhandControl : MonoBehaviour {

    public GameObject crosshair;
    public Transform weaponBoneOffhand;
    public PlayerAnimation animationControl;
    public AnimationCurve cameraCurve;
    public PlayerCameraFocus focus;
    
    public GameObject weaponPrefab;
    GameObject currentWeaponReference;

    CharacterMovementControl moveControl;
    PlayerInputControl inputControl;
    GroundSensor groundSensor;
    InputLock inputLock;
    _ArrowPower arrowPower;
    Damageable dmg;
    float crosshairScale;
    InventoryItem currentWeaponitem;
    WeaponControl mainWeaponControl;
    Color color;

    /// <summary>
    /// Latched while MouseShoot is held during aiming. It keeps the aiming branch active on the
    /// step after the button is let go, so that step releases toward the cursor.
    /// </summary>
    bool mouseShootWasHeld = false;
    bool mouseShootHeld;
    bool lockAimHeld;

    float onGroundTester = 0;

    void Start() {
        moveControl = GetComponent<CharacterMovementControl>();
        inputControl = GetComponent<PlayerInputControl>();
        groundSensor = GetComponent<GroundSensor>();
        inputLock = GetComponent<InputLock>();
        dmg = GetComponent<Damageable>();
        mainWeaponControl = GetComponent<WeaponControl>();

        spawnWeapon();
    }

    public void CheckUpgrades() {
        if(arrowPower) { arrowPower.CheckUpgrades(); }
    }

    // hook for choosing a weapon from the inventory
    public void SetWeapon(InventoryItem itemData) {
        // Only left-hand equipment is accepted; other item types are ignored.
        if(itemData.itemType == InventoryItem.Type.EquipLeftHand) {
            switchWeapon(itemData);
        }
    }

    // configure the reference to the proper item with unique data
    void switchWeapon(InventoryItem item) {
        // Items without a prefab are ignored. Otherwise the old bow object is destroyed and a new
        // one spawned, so arrowPower refers to the new bow.
        if(item.prefab != null) {
            currentWeaponitem = item;

            weaponPrefab = item.prefab;
            Destroy(currentWeaponReference);
            spawnWeapon();

        }
    }

    public bool IsPullingPlayer() {
        return arrowPower && arrowPower.IsPullingPlayer();
    }

    // ---- color ----
    public void SetColor(Color c) {
        Debug.Log("ARR COL: " );
        color = c;
        arrowPower.SetColor(c);
    }

    public InventoryItem GetCurrentWeaponitem() {
        return currentWeaponitem;

    }

    void FixedUpdate() {
        // this is to give a buffer between things being grounded to cancel attacks into the wind sprint
        if(groundSensor.IsOnGround()) {
            // Grounded time, clamped to 0 to 0.25. Leaving the ground at the cap keeps aiming
            // possible for 0.25 seconds of air time, and one grounded step makes it positive
            // again.
            onGroundTester += Time.fixedDeltaTime;
        } else {
            onGroundTester -= Time.fixedDeltaTime;
        }

        if(onGroundTester > 0.25f) {
            onGroundTester = 0.25f;
        }
        if(onGroundTester < 0f) {
            onGroundTester = 0f;
        }


        
        lockAimHeld = Buttons.Held("LockMoveAim");
        mouseShootHeld = Buttons.Held("MouseShoot");





        // Aiming needs unpaused, unlocked, living, grounded-buffer state with no rolling attack
        // active or buffered and no slash playing.
        bool active = !inputControl.IsPaused() && !inputLock.Locked() && onGroundTester > 0f && dmg.IsAlive() && !mainWeaponControl.RollAttackActiveOrBuffered()
            && !animationControl.IsSlashing();

        if(active && (lockAimHeld || mouseShootHeld || mouseShootWasHeld)) {
            crosshair.SetActive(true);

            // get bigger
            crosshairScale += (1f - crosshairScale) * 0.6f;
            // Eases toward 1 by 60% of the remaining gap each step: 0, 0.6, 0.84, 0.936.
            crosshair.transform.localScale = new Vector3(crosshairScale, crosshairScale, crosshairScale);
            // Blocks movement only for the coming step, since PlayerInputControl resets the flag
            // each step, so it is set again on every aiming step.
            inputControl.SetCanTakeInput(false);
            moveControl.SetVelocity(Vector3.zero);

            // stop slashes
            mainWeaponControl.Anim_SlashRecover();

            // set direction of movement
            Vector3 axis = Buttons.LocalAxis3();
            // Mouse aim takes priority over stick steering, and the stick is used only above 0.1
            // magnitude.
            if(mouseShootHeld) {
                mouseShootWasHeld = true;
                forceMouseAiming();
            } else if(axis.magnitude > 0.1f && !inputLock.Locked()) {
                moveControl.SetLastInput(axis);
                moveControl.UpdateRotation(1f, axis, 180f);
            }

            

            // set bow distance and direction
            if(arrowPower) {
                // Holding Shoot or MouseShoot keeps charging. Once both are up, the bow switches
                // to aiming and releases on that same step.
                if(Buttons.Held("Shoot") || mouseShootHeld) {
                    arrowPower.Held();
                } else {
                    // swap to the aiming state
                    arrowPower.Aiming();
                    if(arrowPower.IsCharging()) {
                        moveControl.ReleasedArrow();
                    }
                    if(mouseShootWasHeld) {
                        mouseShootWasHeld = false;
                        Vector3 dir = Buttons.GetMouseAxisFromPoint(transform.position).normalized;
                        arrowPower.Release(dir);
                    } else {
                        arrowPower.Release();
                    }
                    
                }
            }
        } else {
            // no crosshair pull down arrow
            if(active && arrowPower != null && Buttons.Held("Shoot")) {
                arrowPower.HeldNotAiming();
            }
            if(arrowPower) {
                arrowPower.StopAim();
                if(arrowPower.IsCharging()) {
                    arrowPower.Cancel();
                }
            }

            // Shrinks by 0.3 per step; for example, from 1 through 0.7, 0.4 and 0.1, and then -0.2
            // hides it on the fourth step.
            if(crosshairScale > 0f) {
                crosshairScale -= 0.3f;
            }
            if(crosshairScale <= 0f) {
                crosshair.SetActive(false);
            } else {
                crosshair.transform.localScale = new Vector3(crosshairScale, crosshairScale, crosshairScale);
            }
        }
        // Runs whether or not aiming is active, whenever Shoot is up.
        if(!Buttons.Held("Shoot") && arrowPower) {
            arrowPower.NotCharging();
        }


    }
    #region class externals----------

    public bool IsAiming() {
        // Tied to crosshair visibility, so this stays true while the crosshair is still shrinking.
        return crosshair.activeSelf;
    }

    void forceMouseAiming() {
        Vector3 mouseAxis = Buttons.GetMouseAxisFromPoint(transform.position);
        moveControl.SetLastInput(mouseAxis);
        moveControl.UpdateRotation(1f, mouseAxis, 180f);
    }
    void spawnWeapon() {
        // Needs weaponPrefab and animationControl to be set. The bow sits at the animation
        // object's origin, turned 180 degrees about Y, and is then initialised with the camera
        // curve, focus and offhand bone.
        currentWeaponReference = Instantiate(weaponPrefab, transform.position, Quaternion.identity) as GameObject;
        currentWeaponReference.transform.SetParent(animationControl.transform);
        currentWeaponReference.transform.localPosition = Vector3.zero;
        currentWeaponReference.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        arrowPower = currentWeaponReference.GetComponent<_ArrowPower>();
        arrowPower.Init(gameObject, cameraCurve, focus, weaponBoneOffhand);
    }

    #endregion

    public bool IsCharging() {
        return arrowPower && arrowPower.IsCharging();
    }
    public void Cancel() {
        if(arrowPower) {
            arrowPower.Cancel();
        }
    }

    public Color GetCurrentWeaponColor() {
        if(arrowPower) {
            return arrowPower.color;
        }
        // Black is returned when no bow component exists.
        return Color.black;
    }
}
