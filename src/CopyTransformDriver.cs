/*
 * Blends this object between target and target2 by the driver bone's distance from low over the
 * low-to-high length. With low (0,0,0), high (0,2,0) and the bone at (0,1,0), the blend is 0.5;
 * Lerp clamps the blend to 0..1.
 */
using UnityEngine;

public class CopyTransformDriver : MonoBehaviour {
	public Transform target;
	public Transform target2;
	public Transform driverBone;
	public Vector3 low;
	public Vector3 high;
	Vector3 difference;
	public float percent;

    // Start is called before the first frame update
    void Start() {
		difference=high-low;
    }

    void LateUpdate() {
		float dist=Vector3.Distance(driverBone.localPosition, low);
		percent=dist/difference.magnitude;
        transform.position=Vector3.Lerp(target.position, target2.position, percent);
        transform.rotation=Quaternion.Lerp(target.rotation, target2.rotation, percent);
    }
}
