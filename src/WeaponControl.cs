/*
 * Owns the player's equipped weapon. It spawns the chosen item's prefab under the animation root,
 * takes the light, heavy, roll and hookshot attacks from its WeaponAttackReferences, and routes
 * input calls and animation events to them. Stamina is a simple count refilled whenever
 * staminaTimer runs out in FixedUpdate, and LateUpdate decides each frame whether the weapon sits
 * in hand or holster. Animation events pick their attack in a fixed order: a pending hookshot
 * slash, the roll, the heavy, an active hookshot, then the light attack. Most methods need a
 * weapon to have been spawned first.
 */
using UnityEngine;

public class WeaponControl : MonoBehaviour {

	#region Memeber Variables
	public Transform weaponBone;
	public Transform weaponBoneOffhand;
	public Transform weaponBoneHolster;

	public Transform daggerHolsterL;
	public Transform daggerHolsterR;

	public PlayerAnimation animationControl;

	/// <summary>
	/// Replaced with the chosen item's prefab whenever switchWeapon spawns a new weapon.
	/// </summary>
	public GameObject weaponPrefab;
	public GameObject weaponPrefabAlt;
	public InventoryItem weaponRight;
	public InventoryItem weaponRightAlt;
    /// <summary>
    /// Tells which of the two right-hand slots is spawned; the SwitchWeapon button toggles it.
    /// </summary>
    private bool altWeapon = false;
    
	/// <summary>
	/// Every attack sets staminaTimer to this, and stamina refills only after it has counted down.
	/// </summary>
	private float timeBetweenAttacks = 0.15f;
	private float maxStamina = 3f;

	private int debugWeaponIndex = 0;
	private bool debugButtonDown = false;

	[HideInInspector]
	public bool slashDirection = true;
	private WeaponAttackReferences weaponAttacks;
	private _Weapon lightAttack, heavyAttack, rollAttack, hookshotAttack;
	private PlungingAttack plungingAttack;

	public Color baseColor;
	private GameObject currentWeaponReference;
	private CharacterMovementControl moveControl;
	private DashPower dash;
	private WeaponOffhandControl arrow;
	private DamageablePlayer dmg;
	private ChargeDashPower chargeDash;
	private InputLock inputLock;

	private float staminaTimer = 0f;
	private float stamina;

	private PlayerAnimation playerAnims;
	private LadderClimber climber;

	private float preGodDmg;
	private bool godmode;
	/// <summary>
	/// Holds the weapon out of the hand for 0.05 seconds after it becomes wanted there.
	/// </summary>
	private float singleFrameBuffer;
	private InventoryItem currentWeaponitem;

	/// <summary>
	/// Set by DashSlash so the next slash events target the hookshot; Anim_SlashDamage clears it.
	/// </summary>
	private bool hookSlash = false;
	#endregion
	#region unity methods
	// Use this for initialization
	void Start () {

        stamina = maxStamina;

		plungingAttack = GetComponent<PlungingAttack>();
		moveControl = GetComponent<CharacterMovementControl>();
		climber = GetComponent<LadderClimber>();
		dash = GetComponent<DashPower>();
		dmg = GetComponent<DamageablePlayer>();
		arrow = GetComponent<WeaponOffhandControl>();
		playerAnims = GetComponentInChildren<PlayerAnimation>();
		chargeDash = GetComponent<ChargeDashPower>();
		inputLock= GetComponent<InputLock>();

		// heavyAttack is only assigned by spawnWeapon, so this needs a weapon spawned before Start
		// runs.
		heavyAttack.SetSlashDirection(slashDirection);
	}

	public void GodModeBigDmg(){
		// Each call toggles: the light attack's damage is saved before being set to 10 and
		// restored on the next call.
		godmode = !godmode;
		if(godmode){
			preGodDmg = lightAttack.baseDamage;
			lightAttack.baseDamage = 10;

		}else{
			lightAttack.baseDamage = preGodDmg;
		}

		Debug.Log("<color=green>TOGGLE BIGDMG MODE: </color>"+godmode);
	}

	public void SetUpgraded(){
		weaponAttacks.SetUpgraded();
	}

	private bool isSlashing(){
		return playerAnims && (playerAnims.IsSlashing());
	}

	public bool IsSlashing(){
		return isSlashing();
	}

	public bool IsChargingHeavy(){
		return heavyAttack.IsHoldingCharge();
	}

	public void ForceLateUpdate(){
		LateUpdate();
	}

	void LateUpdate(){
		if(weaponAttacks){
			//Show weapons
			//Evaluate condition / animations conditions etc
			bool gamePaused = PlayerGlobal.instance.IsInputPausedCutscene(); 
			// The weapon belongs in hand only for heavy-walk weapons, and only when none of
			// aiming, climbing, item pickup, getting up, temporary holstering, hookshot pull,
			// cutscene pause or injured fall applies.
			bool weaponInHand = !arrow.IsAiming() 
				&& weaponAttacks.walk == WeaponAttackReferences.WalkType.Heavy 
				&& !climber.IsClimbing()
				&& !PlayerGlobal.instance.IsPickingUpitem()
				&& !PlayerGlobal.instance.IsGettingUp()
				&& !PlayerGlobal.instance.ShouldTempHolsterWeapon()
				&& !PlayerGlobal.instance.IsHookshotPullingPlayer() 
				&& !gamePaused 
				&& !PlayerGlobal.instance.IsFallingInjured(); 

			if(!weaponInHand){
				//if we're not supposed to have a weapon in hand we should reset the timer
				singleFrameBuffer = 0.05f;
			}
			// The buffer counts down only on frames where the weapon is wanted, so any
			// interruption restarts the full 0.05 seconds; at 60 frames per second the draw is
			// held back for at least three frames.
			bool drawInHand = weaponInHand;
			if(singleFrameBuffer > 0){
				//If we do need it, don't right now
				drawInHand = false;
			}
			if(weaponInHand){
				singleFrameBuffer -= Time.deltaTime;
			}
			if(singleFrameBuffer < 0){
				singleFrameBuffer = 0;
			}

			//If carrying in hand
			if(drawInHand || isSlashing() || lightAttack.ShouldShowWeaponInHand()  || heavyAttack.ShouldShowWeaponInHand() || heavyAttack.IsHoldingCharge() || plungingAttack.IsPlunging() || rollAttack.ShouldShowWeaponInHand() || chargeDash.ShowWeapon()){
				lightAttack.SetHolstered(false);
				weaponAttacks.UpdateVisuals(weaponBone, weaponBoneOffhand);
			}else{
				//If carrying in holster
				if(weaponBoneHolster){
					// Dual-wield weapons holster onto the two dagger bones; single weapons put
					// both models on the one holster bone.
					if(weaponAttacks.IsDualWield()){
						weaponAttacks.UpdateVisuals(daggerHolsterR, daggerHolsterL);
					}else{
						weaponAttacks.UpdateVisuals(weaponBoneHolster, weaponBoneHolster);
					}
					lightAttack.SetHolstered(true);
				}else{
					// Without a holster bone the weapon always stays in hand.
					weaponAttacks.UpdateVisuals(weaponBone, weaponBoneOffhand);
					lightAttack.SetHolstered(false);
				}
			}
		}
	}

	void FixedUpdate () {
		// Stamina refills as soon as staminaTimer reaches zero, so it only runs down across
		// attacks chained within timeBetweenAttacks.
		if(staminaTimer > 0){
			staminaTimer -= Time.deltaTime;
		}else{
			ResetStamina();
		}

		// The dash cooldown is cleared on every physics frame in which a light attack is running.
		if(lightAttack.IsAttacking()){
			dash.ClearCooldown();
		}

		// Switching is ignored mid-attack, and an empty target slot leaves altWeapon unchanged.
		if(Buttons.Tapped("SwitchWeapon") && canDoAction()){
			if(altWeapon){
				if(weaponRight){
					switchWeapon(weaponRight);
					altWeapon = false;
				}
			}else{
				if(weaponRightAlt){
					switchWeapon(weaponRightAlt);
					altWeapon = true;
				}
			}
		}
        
	}

	public void SetWeapon(PlayerEquipment.PlayerEquipSlot slot, InventoryItem weaponItem){
		// Only right-hand equipment is handled; the item replaces the spawned weapon only when its
		// slot is the active one, otherwise it waits for a switch.
		if(weaponItem.itemType == InventoryItem.Type.EquipRightHand){
			if(slot == PlayerEquipment.PlayerEquipSlot.RightHand){
				weaponRight = weaponItem;
				if(altWeapon == false){
					switchWeapon(weaponItem);
				}
			}else{
				weaponRightAlt = weaponItem;
				if(altWeapon == true){
					switchWeapon(weaponItem);
				}
			}
		}
	}

	//Used for debug
	public string GetCurentWeaponId(){
		return currentWeaponitem.id;
	}

	public InventoryItem GetCurrentWeaponitem(){
		return currentWeaponitem;
	}

	public void ResetStamina(){
		// Stamina is only ever raised here, never lowered.
		if(stamina < maxStamina){
			stamina = maxStamina;
		}
	}

	//prefab helper methods
	private void spawnWeapon(){
		//Instantiate weapon
		currentWeaponReference = Instantiate(weaponPrefab, this.transform.position, Quaternion.identity);

		//Set it as a child
		currentWeaponReference.transform.SetParent(animationControl.transform);
		currentWeaponReference.transform.localPosition = Vector3.zero;
		// The prefab sits at the animation root's origin, turned 180 degrees about y.
		currentWeaponReference.transform.localRotation = Quaternion.Euler(0,180,0);

		//Get references
		weaponAttacks = currentWeaponReference.GetComponent<WeaponAttackReferences>();
		lightAttack = weaponAttacks.lightAttack;
		heavyAttack = weaponAttacks.heavyAttack;
		rollAttack = weaponAttacks.rollAttack;
		hookshotAttack = weaponAttacks.hookshotAttack;
		
		// Each of the four attacks is initialised with this control unconditionally, so the
		// prefab's references must all be set.
		lightAttack.Initialise(this);
		heavyAttack.Initialise(this);
		rollAttack.Initialise(this);
		hookshotAttack.Initialise(this);

		plungingAttack = GetComponent<PlungingAttack>();
		// The plunge impact offset comes from the weapon, so it changes with each switch.
		plungingAttack.impactOffset = weaponAttacks.plungeOffset;
	}

	public void DropWeapon(Vector3 dir){
		weaponAttacks.BecomeRagdoll(dir);
	}

	public void SetWeaponColor(Color c){
		lightAttack.SetColor(c);
		heavyAttack.SetColor(c);
		rollAttack.SetColor(c);
		hookshotAttack.SetColor(c);
		weaponAttacks.SetModelColor(c);

		if(plungingAttack){
			plungingAttack.color = c;
		}
	}

	private void switchWeapon(InventoryItem item){
		// The old weapon is destroyed only when the switch can go ahead: no attack running and the
		// item has a prefab.
		if(canDoAction() && item.prefab != null){
			currentWeaponitem = item;
			weaponPrefab = item.prefab;
			Destroy(currentWeaponReference);
			spawnWeapon();
		}
	}

	/// <summary>
	/// A charging heavy attack also blocks actions, but a charging light attack does not.
	/// </summary>
	private bool canDoAction(){
		//Can only attack if lightattack is not in the middle of attacking
		if(lightAttack != null && lightAttack.IsAttacking()){
			return false;
		}
		//Can only attack if lightattack is not in the middle of attacking
		if(heavyAttack != null){
			if(heavyAttack.IsAttacking() || heavyAttack.IsCharging()){
				return false;
			}
		}
		//Can only attack if rolling attack is not in the middle of attacking
		if(rollAttack != null && rollAttack.IsAttacking()){
			return false;
		}
		return true;
	}

	public bool RollAttackActiveOrBuffered(){
		if(rollAttack == null) return false;
		return rollAttack.IsBuffered() || rollAttack.IsAttacking();
	}
	public void RotateToDirection(){
		Vector3 axis = Buttons.LocalAxis3();

		// Stick input with a magnitude of 0.1 or less is ignored, so the player keeps the current
		// facing.
		if(axis.magnitude> 0.1f){
			moveControl.SetLastInput(axis);
			moveControl.SetVelocity(Vector3.zero);
			moveControl.UpdateRotation(1, axis, 180);
		}
	}

	public void RollAttack(){
		rollAttack.Buffer();
	}
	public void DebufferRollingAttack(){
		rollAttack.ClearBuffer();
	}

	public bool IsRollingAttackActive(){
		return rollAttack.IsAttacking() || rollAttack.IsBuffered();
	}

	public bool IsRollingAttackActiveFrames(){
		return rollAttack.IsActive();
	}

	public bool IsHeavyAttackActive(){
		return heavyAttack.IsAttacking() || heavyAttack.IsBuffered();
	}

	public void LightAttack(){
		lightAttack.SetSlashDirection(slashDirection);
		// A light attack fires only with stamina left, no light charge in progress and no slash
		// still active; otherwise the press is buffered only when under 0.1 seconds of
		// staminaTimer remain. With the timer starting at 0.15, a press at 0.12 is dropped and one
		// at 0.08 is buffered.
		if(stamina > 0 && !lightAttack.IsCharging() && weaponAttacks.CanFinishSlash()){
			lightAttack.Attack(false,true);
		}else if(staminaTimer > 0 && staminaTimer < 0.1f){
			lightAttack.Buffer();
		}
	}

	public bool IsWeaponHeavy(){
		if(weaponAttacks != null && weaponAttacks.walk == WeaponAttackReferences.WalkType.Heavy){
			return true;
		}

		return false;
	}

	public void HeavyAttackCharge(){
		if(stamina > 0){
			heavyAttack.SetSlashDirection(slashDirection);
			if(heavyAttack){
				heavyAttack.Charge();
			}
		}
	}

	public void DashSlash(){
		// hookSlash is set even without a hookshot attack and stays set until Anim_SlashDamage
		// runs.
		hookSlash = true;
		if(hookshotAttack){
			//Activate hookshot
			hookshotAttack.ForceSlashInstant();
		}
	}

	public void SetDirectionVector(Vector3 dir){
		moveControl.SetLastInput(dir);
		moveControl.SetVelocity(Vector3.zero);
		moveControl.UpdateRotation(1, dir, 180);
	}

	public bool NeedToChargeHeavy(){
		if(heavyAttack != null){
			return heavyAttack.IsCharging();
		}
		return false;
	}

	public bool LightAttackUsesCharge(){
		// Only hammer-type light attacks use the charge path.
		return (lightAttack.type == _Weapon.WeaponType.Hammer);
	}

	public void LightAttackCharge(){
		if(stamina > 0){
			lightAttack.Charge();
		}
	}

	public bool NeedToChargeLight(){
		return lightAttack.IsCharging();
	}

	public void Cancel(){

		lightAttack.Cancel();
		heavyAttack.Cancel();
	}

	public bool IsAttacking(){
		return lightAttack.IsAttacking();
	}

	public bool IsAnyAttackActive(){
		return lightAttack.IsAttacking() || heavyAttack.IsAttacking();
	}

	public void UseStamina(float amount){
		// Stamina can go below zero; the attack and charge methods only check that it is above
		// zero.
		stamina -= amount;
		staminaTimer = timeBetweenAttacks;
	}

	public float GetStamina(){
		return stamina;
	}

	public void AttackInProgress(){
		// Keeps stamina from refilling while an attack is still running, without spending any.
		staminaTimer = timeBetweenAttacks;
	}

	public float GetPlungingDamage(){
		// Falls back to 1 damage when no weapon is spawned.
		if(weaponAttacks){
			return weaponAttacks.GetPlungingDamage();
		}
		return 1f;
	}

	#endregion

	public void SuccessfulHit(Damageable hit, float dmg){
		// Hits reach the enchant system only when its singleton exists.
		if(EnchantController.instance){
			EnchantController.instance.ActiveAbility(hit, dmg);
		}
	}

	#region animation event methods
	public void ClearBuffers(){
		// Clears every buffered input, stops any plunge and ends bullet deflection for the three
		// main attacks; the hookshot's buffer is left alone.
		lightAttack.ClearBuffer();
		heavyAttack.ClearBuffer();
		rollAttack.ClearBuffer();
		dash.ClearBuffer();
		inputLock.ClearBuffer();
		if(plungingAttack){
			plungingAttack.Stop();
		}

		lightAttack.StopBulletDeflection();
		heavyAttack.StopBulletDeflection();
		rollAttack.StopBulletDeflection();
	}

	public void Anim_SlashShowVisuals(){
		// The checks run in the same order as in Anim_SlashDamage, so the visual and the damage go
		// to the same attack; hookSlash stays set here and is cleared by the damage event.
		if(hookSlash){
			hookshotAttack.VisualSlash(true);
		}else if(IsRollingAttackActive()){
			// Attacks that alternate swing sides flip slashDirection before their visual;
			// LightAttack and HeavyAttackCharge pass it on with the next press.
			if( rollAttack.switchDirectionsOnSwing )
				slashDirection = !slashDirection;
			rollAttack.VisualSlash(true);
		}else if(heavyAttack.IsAttacking()){
			if( heavyAttack.switchDirectionsOnSwing )
				slashDirection = !slashDirection;
			// The heavy attack is the only one whose visual is shown with false.
			heavyAttack.VisualSlash(false);
		}else if(hookshotAttack && hookshotAttack.IsActive()){
			if( hookshotAttack.switchDirectionsOnSwing )
				slashDirection = !slashDirection;
			hookshotAttack.VisualSlash(true);
		}else{
			if( lightAttack.switchDirectionsOnSwing )
				slashDirection = !slashDirection;
			lightAttack.VisualSlash(true);
		}
	}

	public void Anim_SlashDamage(){
		// Do damage calculation
		if(hookSlash){
			hookSlash = false;
			hookshotAttack.CheckDamage();
		}else if(IsRollingAttackActive()){
			rollAttack.CheckDamage();
		}else if(heavyAttack.IsAttacking()){
			heavyAttack.CheckDamage();
		}else if(hookshotAttack && hookshotAttack.IsActive()){
			hookshotAttack.CheckDamage();
		}else{
			lightAttack.CheckDamage();
		}
	}

	public void Anim_SlashCheckBulletHits(){
		// Only heavy and light attacks check bullet hits; every other swing falls through to the
		// light attack.
		if(heavyAttack.IsAttacking()){
			heavyAttack.CheckBulletCollisions();
		}else{
			lightAttack.CheckBulletCollisions();
		}
	}

	public void Anim_StartedSlash(){
		// slashpose is set by the StartedSlash animation event and cleared by SlashRecover.
		animationControl.SetBool("slashpose", true);
	}

	public void Anim_SlashRecover(){
		animationControl.SetBool("slashpose", false);
	}

	public void HeavyEnchantEffect(Vector3 p, float d, float r){
		lightAttack.HeavyEnchantEffect(p, d, r);
	}
	#endregion
}
