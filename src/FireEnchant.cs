using UnityEngine;

public class FireEnchant : _Enchant
{
    public GameObject burnPrefab;

    public override void ActiveAbility(Damageable origin, float damageValue) {
        if(origin.IsAlive()) {
            BurnDebuff burn = origin.GetComponentInChildren<BurnDebuff>();

            if(burn) {
                burn.Init(origin);
            } else {
                burn = Instantiate(burnPrefab, origin.transform).GetComponent<BurnDebuff>();

                if(burn) {
                    burn.Init(origin);
                }
            }
        }
    }
}
