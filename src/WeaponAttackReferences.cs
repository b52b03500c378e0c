/*
 * Sits on a spawned weapon prefab and holds the attack components and models that WeaponControl
 * pulls out of it. On Start it records the main model's scale, applies the sword upgrade if the
 * inventory holds one, tints the model glow and sets the audio weapon state. Each frame
 * WeaponControl calls UpdateVisuals to pin the models to hand or holster bones. The class also
 * handles upgrades, visibility, dropping as a ragdoll and plunge damage.
 */
using UnityEngine;

public class WeaponAttackReferences : MonoBehaviour {
	public enum WalkType{
		Normal,
		Heavy
	}

    public string wwiseWeaponType = "Sword";
	public _Weapon lightAttack, heavyAttack, rollAttack, hookshotAttack;
	public bool showWeapons;
	public WalkType walk;
	public float plungeOffset;
	public GameObject mainWeaponModel, offhandWeaponModel;
	public GameObject ragdollPrefab;

	protected bool upgraded;
	private Vector3 coreModelScale;
    public bool IsDualWield()
	{
		return offhandWeaponModel != null;
	}

	void Start () {
		// SetUpgraded scales from this captured value rather than the current scale, so repeated
		// upgrades do not compound.
		coreModelScale = mainWeaponModel.transform.localScale;
		if(Inventory.instance){
			var swordUpgrade = Inventory.instance.GetItem("upgrade_sword");
			if(swordUpgrade && swordUpgrade.stackCount>0){
				SetUpgraded();
			}
		}	
		if(lightAttack){
			SetModelColor(lightAttack.color);
		}
        SoundEngine.SetState("Weapon", wwiseWeaponType, false);
	}

    public void SetUpgraded()
    {
		upgraded = true;
        if(lightAttack){
            lightAttack.SetUpgraded();
        }
        if(heavyAttack){
            heavyAttack.SetUpgraded();            
        }
        if(rollAttack){
            rollAttack.SetUpgraded();            
        }

		// The upgrade stretches the original scale by 1.4, 1.1 and 1.2 on x, y and z, so an x
		// scale of 1 becomes 1.4.
		mainWeaponModel.transform.localScale = new Vector3(coreModelScale.x*1.4f, coreModelScale.y*1.1f, coreModelScale.z*1.2f);
    }

    public void UpdateVisuals(Transform mainBone, Transform offhandBone){
		// The heavy flag on the light attack is refreshed on every call from the walk type.
		lightAttack.SetHeavy(walk == WalkType.Heavy);
		if(mainWeaponModel){
			mainWeaponModel.transform.position = mainBone.position;
				mainWeaponModel.transform.rotation = mainBone.rotation;
				if(offhandWeaponModel){
					offhandWeaponModel.transform.position = offhandBone.position;
				offhandWeaponModel.transform.rotation = offhandBone.rotation;
			}
		}
	}
	public void SetModelColor(Color c){
		MeshRenderer[] renderers = mainWeaponModel.GetComponentsInChildren<MeshRenderer>();
		for(int i = 0; i < renderers.Length; i++){
			// Only the first material of each mesh renderer gets the glow colour.
			renderers[i].materials[0].SetColor("_GlowColor", c);
		}
	}

	public void ShowWeapons(bool value){
		if(value){
			//Force ON if required
			setWeaponsOn(true);
		}else{
			// When asked to hide, the showWeapons setting decides: if it is set the weapon stays
			// visible, otherwise it is hidden.
			if(!showWeapons){
				//Force OFF if setting is OFF
				setWeaponsOn(false);	
			}else{
				//Only show the weapon if not used
				setWeaponsOn(true);
			}
		}
	}

	private void setWeaponsOn(bool value){
		mainWeaponModel.SetActive(value);
		if(offhandWeaponModel){
			offhandWeaponModel.SetActive(value);
		}   
	}

	public bool CanFinishSlash(){
		if(lightAttack.IsSlashActive() || heavyAttack.IsSlashActive() || rollAttack.IsSlashActive()){
			return false;
		}
		return true;
	}

	public void BecomeRagdoll(Vector3 dir){
		if(ragdollPrefab){
			GameObject g = Instantiate(ragdollPrefab, mainWeaponModel.transform.position, mainWeaponModel.transform.rotation);
			if(g){
				// The ragdoll is thrown along dir with an extra 5 units per second upward; the
				// weapon object is destroyed whether or not a ragdoll prefab exists.
				g.GetComponent<Rigidbody>().velocity = dir  + Vector3.up*5;
			}
		}

		Destroy(gameObject);
	}

	public float GetPlungingDamage(){
		if(lightAttack){
			// Plunge damage is twice the light attack's base damage after the inventory melee
			// modifier, so base 2 with modifier 1.5 gives 6; with no light attack it is 1.
			return (lightAttack.baseDamage*Inventory.GetMeleeDamageModifier())*2;
		}	
		return 1;
	}

	public void DidDamageWithWeapon()
	{
		// Umbrella hits and all other weapon hits count towards separate saved slash counters.
		if(wwiseWeaponType == "Umbrella"){
			GameSave.GetSaveData().IncreaseCountKey("slash_counter_umb");
		}else{
			GameSave.GetSaveData().IncreaseCountKey("slash_counter_non_umb");
		}
	}
}
