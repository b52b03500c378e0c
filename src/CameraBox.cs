/*
 * Measures how far CameraMovementControl's focus position lies outside this box collider, relative
 * to a falloff margin. Start adds a second trigger BoxCollider widened by falloff on each side in
 * X and Z. Each Update finds the nearest point on the inner box and, when the focus is outside,
 * the matching point at the edge of the margin. OnDrawGizmosSelected shows the margin and both
 * points.
 */
using UnityEngine;

public class CameraBox : MonoBehaviour
{
    public AnimationCurve curve;

    Vector3 falloffSize;
    Vector3 falloffCentre;

    BoxCollider box;
    BoxCollider outerBox;
    public float falloff = 10;

    Vector3 inner;
    Vector3 outer;
    Vector3 cVector;
    // Use this for initialization
    void Start()
    {
        // Fetched before AddComponent; afterwards GetComponent could return the added collider
        // instead.
        box = GetComponent<BoxCollider>();

        outerBox = gameObject.AddComponent<BoxCollider>();

        outerBox.isTrigger = true;

        // Only sizes are set; the added collider keeps its default centre.
        updateBounds();
    }

    void Update()
    {
        Vector3 pos = CameraMovementControl.instance.GetFocusPos();
        
        // ClosestPoint returns the position itself when it is inside, so cVector is zero and the
        // block below is skipped.
        inner = box.ClosestPoint(pos);

        cVector = pos - inner;

        if (cVector.magnitude > 0.1f)
        {
            // Steps one falloff length out from the face and clamps to the outer box; near corners
            // the clamp shortens the span.
            outer = outerBox.ClosestPoint(inner + (cVector.normalized * falloff));

            Vector3 dir = outer - inner;

            float max = dir.magnitude;

            // For example, with falloff 10 and the focus 4 units straight out from a face, max is
            // 10 and progress is 0.4.
            float progress = cVector.magnitude / max;


        }

    }


    void updateBounds()
    {
        // For example, a 10×4×10 box with falloff 10 gives a 30×4×30 outer box.
        falloffSize.x = falloff + falloff + box.size.x;
        falloffSize.z = falloff + falloff + box.size.z;
        falloffSize.y = box.size.y;


        outerBox.size = falloffSize;


        float tot = falloff + falloff;
        float vx = falloff / tot;
        float vz = falloff / tot;


    }

    private void OnDrawGizmosSelected()
    {






        box = GetComponent<BoxCollider>();
        Vector3 sz = box.size;

        Gizmos.color = Color.cyan;
        Gizmos.DrawLine(inner, inner + (cVector.normalized * 5));

        // Four flat wire quads mark the margin. They are placed from world position and ignore
        // rotation and scale.
        Gizmos.DrawWireCube(transform.position + new Vector3(sz.x * 0.5f + falloff, 0, 0), new Vector3(0, sz.y, sz.z));
        Gizmos.DrawWireCube(transform.position + new Vector3(-sz.x * 0.5f - falloff, 0, 0), new Vector3(0, sz.y, sz.z));
        Gizmos.DrawWireCube(transform.position + new Vector3(0, 0, sz.z * 0.5f + falloff), new Vector3(sz.x, sz.y, 0));
        Gizmos.DrawWireCube(transform.position + new Vector3(0, 0, -sz.z * 0.5f - falloff), new Vector3(sz.x, sz.y, 0));


        Gizmos.DrawSphere(inner, 1);
        Gizmos.DrawSphere(outer, 1);
    }
}
