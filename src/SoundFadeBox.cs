/*
 * While the player stays inside the trigger, projects their position onto the line from point1 to
 * point2 and sends a 0–1 RTPC value for how far along that line they are. Start caches the line's
 * direction and length, and they are not recomputed if the endpoints move later.
 */
using UnityEngine;

public class SoundFadeBox : MonoBehaviour {
    public string wwiseId;

    public Transform point1;
    public Transform point2;

    protected Vector3 trackPosition;
    Vector3 direction;
    float maxDistance;

    protected virtual void Start() {
        calculateDirection();
        maxDistance = Vector3.Distance(point1.position, point2.position);
    }

    void calculateDirection() {
        // The direction points from point2 toward point1; lockEnd depends on this sign.
        direction = point1.position - point2.position;
        direction.Normalize();
    }

    void OnTriggerStay(Collider col) {
        if(col.CompareTag("Player")) {
            Vector3 playerPos = PlayerGlobal.instance.transform.position;
            trackPosition = getPointOnLine(playerPos);

            // The fraction is 0 at point1 and 1 at point2: with the points 10 apart and the player
            // projecting 4 units from point1, the value is 0.4.
            float distanceFromEnd = Vector3.Distance(trackPosition, point1.position);
            float percentage = (distanceFromEnd / maxDistance);

            // Lock fade point at each end
            if(lockEnd(point1.position, direction)) {
                percentage = 0;
            }
            percentage = Mathf.Clamp(percentage, 0, 1);
            
            if(wwiseId != "") {
                SoundEngine.SetFloat(wwiseId, percentage);
            }

        }
    }

    bool lockEnd(Vector3 endPoint, Vector3 dir) {
        // A positive dot means the projected point lies on the far side of point1, away from
        // point2.
        if(Vector3.Dot(trackPosition-endPoint, dir) > 0) return true;
        else return false;
    }

    void OnDrawGizmos() {
        if(point1 && point2) {
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(point1.position, point2.position);
        }
        Gizmos.DrawSphere(trackPosition, 0.5f);
    }

    Vector3 getPointOnLine(Vector3 sourcePoint) {
        Vector3 fromA = point1.position - sourcePoint;
        // Standard projection: moves from point1 along direction by the signed length of the
        // player's offset, giving the nearest point on the infinite line.
        return point1.position - Vector3.Dot(fromA, direction)*direction;
    }

}
