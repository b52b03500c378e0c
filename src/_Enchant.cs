/*
 * Base for all enchants, with neutral defaults: modifiers return their input and flags return the
 * value that changes nothing, so the controller can chain every slot and subclasses override only
 * what they change.
 */
using UnityEngine;

public class _Enchant : MonoBehaviour
{
    public Color color;
    public Color arrowColor;
    public Damageable.DamageType damageType;
    public Damageable.DamageType arrowDamageType;
    /// <summary>
    /// Multiplied across slots by the controller, so 1 leaves the charge time unchanged.
    /// </summary>
    public float arrowChargeTimeMultiplier = 1.0f;

    /// <summary>
    /// Summed across slots into the player's health bonus.
    /// </summary>
    public int hpModifier = 0;
    private InventoryItem _itemId;

    /// <summary>
    /// Set by Init; the lightning enchant moves its bolt origin to follow this transform.
    /// </summary>
    protected Transform weaponBone;
    
    public virtual void Init(Transform sourceBone) {
        weaponBone = sourceBone;
    }

    public virtual void ActiveAbility(Damageable origin, float damageValue) {

    }

    public virtual void ActiveHeavyAbility(Vector3 sourcePoint, float damageValue, float range) {

    }

    public virtual void ActiveArrowAbility(Vector3 point, Vector3 oldVelocity, ArrowBullet arrow) {

    }

    public virtual bool ReceiveDamage() {
        return true;
    }

    public virtual float DamageModifier(float inputDamage) {
        return inputDamage;
    }

    public virtual float ArrowDamageModifier(float inputDamage) {
        return inputDamage;
    }

    /// <summary>
    /// True by default; returning false from any slot vetoes knockdown.
    /// </summary>
    public virtual bool CanGetKnockedOver(Damageable.DamageType type) {
        return true;
    }

    public virtual float BombDamageModifier(float inputDamage) {
        return inputDamage;
    }

    public virtual float MovementSpeedModifier(float inputSpeed) {
        return inputSpeed;
    }

    public virtual float EnemyVisionDistanceModifier(float inDist) {
        return inDist;
    }

    public virtual bool ForcePlantGrow() {
        return false;
    }

    public virtual bool Lightfoot() {
        return false;
    }

    public virtual bool ImmuneTo(Damageable.DamageType dmgType) {
        return false;
    }

    public InventoryItem GetItem() {
        return _itemId;
    }

    public void SetItem(InventoryItem i) {
        _itemId = i;
    }
}
