/*
 * Keeps the player's equipped enchants in fixed slots and answers each gameplay query by walking
 * the slots in order. Equipped item ids live in a static array that outlives this component, so
 * Start rebuilds the enchant objects from those ids through ItemDatabase. Numeric queries feed
 * each enchant's result into the next. Boolean queries stop at the first enchant that decides the
 * answer, and ability calls go to every filled slot. Every equip or clear ends with a recount of
 * the health bonus.
 */
using UnityEngine;

public class EnchantController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy only if it still points here, so destroying an older
    /// controller never wipes a newer one's reference.
    /// </summary>
    public static EnchantController instance;

    public int maxEnchants = 4;
    private _Enchant[] enchants;
    /// <summary>
    /// Static, so equipped ids survive this component being destroyed and recreated; its length
    /// starts at four and grows to maxEnchants when that is larger, while the per-instance enchants
    /// array is sized by maxEnchants.
    /// </summary>
    private static string[] enchantIds = new string[4];

    private void Awake() {
        instance = this;
    }

    private void OnDestroy() {
        if(instance == this) {
            instance = null;
        }
    }

    //For Save Game checking
    public static bool HasEnchantEquipped(string id) {
        for(int i = 0; i < enchantIds.Length; i++) {
            if(enchantIds[i] == id) {
                return true;
            }
        }

        return false;
    }

    // Start is called before the first frame update
    void Start()
    {
        // The slot array must exist before load runs, because load calls SetEnchant, which writes
        // into it.
        enchants = new _Enchant[maxEnchants];
        if(enchantIds.Length < maxEnchants) {
            System.Array.Resize(ref enchantIds, maxEnchants);
        }

        load();
    }

    private void load() {
        for(int i = 0; i < maxEnchants; i++) {
            // Only ids that resolve to an item are re-equipped; the other slots stay empty.
            InventoryItem item = ItemDatabase.instance.GetItem(enchantIds[i]);

            if(item) {
                SetEnchant(i, item);
            }
        }
    }

    public _Enchant GetEnchant(int slotId) {
        if(slotId < enchants.Length) {
            return enchants[slotId];
        }

        return null;
    }

    public InventoryItem GetItem(int slotId) {
        if(slotId < enchantIds.Length) {
            return ItemDatabase.instance.GetItem(enchantIds[slotId]);
        }

        return null;
    }

    public void ActiveAbility(Damageable hit, float dmg) {
        
        for(int i = 0; i < enchants.Length; i++) {
            if(enchants[i] != null) {
                enchants[i].ActiveAbility(hit, dmg);
            }
        }
    }

    public void ActiveArrowAbility(Vector3 pos, Vector3 vec, ArrowBullet arrow) {
        for(int i = 0; i < enchants.Length; i++) {
            if(enchants[i] != null) {
                enchants[i].ActiveArrowAbility(pos, vec, arrow);
            }
        }
    }

    public void SetEnchant(int slotIndex, GameObject enchantPrefab) {
        Debug.Log("LEGACY");
    }

    /// <summary>
    /// Replaces whatever is in the slot: the old enchant object is destroyed, then a new one is
    /// instantiated as a child of this object and its id is recorded. A null item, or one without a
    /// prefab, leaves the slot empty, and indexes at or above maxEnchants are ignored.
    /// </summary>
    public void SetEnchant(int slotIndex, InventoryItem enchantItem) {
        if(enchantItem != null) {
            Debug.Log("Set Enchant [slot:" + slotIndex + "]:- " + enchantItem.prefab);
        }
        if(slotIndex < maxEnchants) {
            if(enchants[slotIndex] != null) {
                Destroy(enchants[slotIndex].gameObject);
            }
            
            enchants[slotIndex] = null;

            if(enchantItem != null && enchantItem.prefab != null) {
                GameObject obj = Instantiate(enchantItem.prefab, this.transform);
                enchants[slotIndex] = obj.GetComponent<_Enchant>();
                enchants[slotIndex].SetItem(enchantItem);
                enchantIds[slotIndex] = enchantItem.id;
            } else {
                enchantIds[slotIndex] = "";
            }

            // Runs after every change, clearing included, so the player's bonus always matches the
            // filled slots.
            calcHealthBonus();
        }
    }

    /// <summary>
    /// A non-standard type passed in by the caller wins; otherwise the first filled slot with a
    /// non-standard type decides, so an enchant in slot 0 beats one in slot 2.
    /// </summary>
    public Damageable.DamageType GetMeleeDamageType(Damageable.DamageType inputType) {
        if(inputType != Damageable.DamageType.Standard) {
            return inputType;
        }
        for(int i = 0; i < enchants.Length; i++) {
            if(enchants[i] != null && enchants[i].damageType != Damageable.DamageType.Standard) {
                return enchants[i].damageType;
            }
        }

        return Damageable.DamageType.Standard;
    }

    /// <summary>
    /// The slot is chosen by its melee damageType, and that enchant's arrowDamageType is what gets
    /// returned.
    /// </summary>
    public Damageable.DamageType GetArrowDamageType(Damageable.DamageType inputType) {
        if(inputType != Damageable.DamageType.Standard) {
            return inputType;
        }
        for(int i = 0; i < enchants.Length; i++) {
            if(enchants[i] != null && enchants[i].damageType != Damageable.DamageType.Standard) {
                return enchants[i].arrowDamageType;
            }
        }

        return Damageable.DamageType.Standard;
    }

    /// <summary>
    /// Each enchant receives the previous enchant's result, e.g. 10 through a 1.25 multiplier and
    /// then a 1.2 multiplier gives 12.5 and then 15.
    /// </summary>
    public float DamageModifier(float inputDamage) {
        float sum = inputDamage;

        for(int i = 0; i < enchants.Length; i++) {
            if(enchants[i] != null) {
                sum = enchants[i].DamageModifier(sum);
            }
        }

        return sum;
    }

    public float ArrowDamageModifier(float inputDamage) {
        for(int i = 0; i < enchants.Length; i++) {
            if(enchants[i] != null) {
                inputDamage = enchants[i].ArrowDamageModifier(inputDamage);
            }
        }

        return inputDamage;
    }

    //Additional Enchant logic
    private void calcHealthBonus() {
        int bonusHealth = 0;
        
        for(int i = 0; i < enchants.Length; i++) {
            if(enchants[i] != null) {
                bonusHealth += enchants[i].hpModifier;
            }
        }

        Debug.Log("Calculated HP Buff: " + bonusHealth);

        DamageablePlayer player = GetComponent<DamageablePlayer>();
        if(player) {
            player.SetHealthBonus(bonusHealth);
        }
    }

    /// <summary>
    /// Any single enchant can veto knockdown; with no veto the result stays true.
    /// </summary>
    public bool CanGetKnockedOver(Damageable.DamageType type) {
        for(int i = 0; i < enchants.Length; i++) {
            if(enchants[i] != null) {
                if(!enchants[i].CanGetKnockedOver(type)) {
                    return false;
                }
            }
        }

        return true;
    }

    public bool ImmuneTo(Damageable.DamageType dmgType) {
        for(int i = 0; i < enchants.Length; i++) {
            if(enchants[i] != null) {
                if(enchants[i].ImmuneTo(dmgType)) {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Multipliers stack as a product, e.g. a 2 second charge with multipliers 0.8 and 0.5 becomes
    /// 0.8 seconds.
    /// </summary>
    public float ArrowChargeTime(float inputTime) {
        for(int i = 0; i < enchants.Length; i++) {
            if(enchants[i] != null) {
                inputTime *= enchants[i].arrowChargeTimeMultiplier;
            }
        }
        
        return inputTime;
    }

    public float BombDamageModifier(float inputDamage) {
        for (int i = 0; i < enchants.Length; i++) {
            if (enchants[i] != null) {
                inputDamage = enchants[i].BombDamageModifier(inputDamage);
            }
        }

        return inputDamage;
    }

    public float MovementSpeedModifier(float inputSpeed) {
        for(int i =0; i < enchants.Length; i++) {
            if(enchants[i] != null) {
                inputSpeed = enchants[i].MovementSpeedModifier(inputSpeed);
            }
        }

        return inputSpeed;
    }

    public float EnemyVisionDistanceModifier(float inDist) {
        for (int i = 0; i < enchants.Length; i++) {
            if (enchants[i] != null) {
                inDist = enchants[i].EnemyVisionDistanceModifier(inDist);
            }
        }

        return inDist;
    }

    /// <summary>
    /// Returns true as soon as any enchant asks for it; Lightfoot below works the same way.
    /// </summary>
    public bool ForcePlantGrow() {
        for (int i = 0; i < enchants.Length; i++) {
            if (enchants[i] != null) {
                if (enchants[i].ForcePlantGrow()) {
                    return true;
                }
            }
        }

        return false;
    }

    public bool Lightfoot() {
        for (int i = 0; i < enchants.Length; i++) {
            if (enchants[i] != null) {
                if (enchants[i].Lightfoot()) {
                    return true;
                }
            }
        }

        return false;
    }
}
