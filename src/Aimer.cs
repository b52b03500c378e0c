/*
 * Each frame turns the object about the vertical axis so its forward points away from target,
 * closing 10% of the remaining angle per frame.
 */
using UnityEngine;

public class Aimer : MonoBehaviour
{
    public Transform target;
    float angle = 0;

    private void Update()
    {
        var vNorm = transform.position - target.position;

        var newAngle = Mathf.Atan2(vNorm.x, vNorm.z) * Mathf.Rad2Deg;
        angle = Mathf.LerpAngle(angle, newAngle, 0.1f);
        transform.rotation = Quaternion.Euler(0, angle, 0);
    }
}
