/*
 * Spawns a ghost projectile off the surface a player's arrow or bomb hit, reflecting its path
 * sideways and limiting how many times a chain of ghosts can bounce.
 */
using UnityEngine;

public class Enchant_Bounce : _Enchant
{
    public GameObject[] ghostArrow;
    private ArrowBullet currentArrow;
    public int maxBounces = 1;

    public override void ActiveArrowAbility(Vector3 point, Vector3 oldVelocity, ArrowBullet arrow) {
        int bounceCount = 0;
        // The count is read from the projectile that triggered this call.
        if(arrow) {
            bounceCount = arrow.bounceCount;
        }

        if(bounceCount < maxBounces) {
            base.ActiveArrowAbility(point, oldVelocity, arrow);

            Debug.Log("Bounce: " + point + " " + oldVelocity + " currentArrow: " + currentArrow);

            RaycastHit hit;

            // The ray starts one unit back along the flight path so that it finds the surface the
            // projectile already touched.
            if(Physics.Raycast(point - oldVelocity.normalized, oldVelocity.normalized, out hit, 5f, Globals.instance.hittableLayers)) {
                Vector3 surfaceNormal = hit.normal;
                // Dropping the vertical part keeps the reflection horizontal; a floor hit leaves a
                // zero normal, so the path is simply reversed.
                surfaceNormal.y = 0;
                if(surfaceNormal.magnitude <= 0) {
                    surfaceNormal = -oldVelocity.normalized;
                }

                Vector3 ghostTrajectory = Vector3.Reflect(oldVelocity, surfaceNormal);
                Debug.Log("SHOOT GHOST BULLET: " + surfaceNormal + " speed: " + ghostTrajectory + " old speed: " + oldVelocity);

                float wobble = 0.5f;
                InventoryItem eq = PlayerEquipment.instance.GetLeftHandWeapon();

                GameObject obj = null;
                // Arrows or an empty left hand spawn ghost 0 one unit out; bombs spawn ghost 1 two
                // units out with more wobble; any other item spawns nothing.
                if(eq == null || eq.id == "arrow") {
                    obj = Instantiate(ghostArrow[0], hit.point + ghostTrajectory.normalized, Quaternion.identity);
                } else if(eq.id == "bombs") {
                    obj = Instantiate(ghostArrow[1], hit.point + (ghostTrajectory.normalized * 2f), Quaternion.identity);
                    wobble = 0.9f;
                }
                Debug.Log("TEST: " + (eq != null ? eq.id : ""));

                if(obj != null) {
                    Color c = PlayerEquipment.instance.GetArrowColor();
                    currentArrow = obj.GetComponent<ArrowBullet>();
                    currentArrow.SetColor(c);
                    currentArrow.Shoot(ghostTrajectory.normalized, wobble);
                    currentArrow.bounceCount = bounceCount + 1;
                }
            }
        }
    }

}
