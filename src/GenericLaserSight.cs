/*
 * Draws a laser from this object along its -forward axis with a LineRenderer, rebuilding the line
 * every physics step. The line reflects off colliders tagged Bumper for up to four more bounces.
 */
using System.Collections.Generic;
using UnityEngine;

public class GenericLaserSight : MonoBehaviour
{
    private LineRenderer lines;
    private List<Vector3> points = new List<Vector3>();

    private void Start()
    {
        lines = GetComponent<LineRenderer>();
    }

    private void FixedUpdate()
    {
        points.Clear();
        points.Add(transform.position);
        // The ray starts one unit along -forward and reaches 100 units; with no hit, the line ends
        // 30 units out.
        if (Physics.Raycast(transform.position - transform.forward, -transform.forward, out RaycastHit hit, 100))
        {
            points.Add(hit.point);
            if (hit.collider.tag == "Bumper")
            {
                checkRay(hit.point, Vector3.Reflect(-transform.forward, hit.normal), 4);
            }
        } else
        {
            points.Add(transform.position - transform.forward * 30);
        }
        lines.positionCount = points.Count;
        lines.SetPositions(points.ToArray());
    }

    private void checkRay(Vector3 p, Vector3 d, int count)
    {
        // count drops by one per bounce, so at most four reflected segments are added; the line
        // stops at the first miss or non-Bumper hit.
        if(count > 0 && Physics.Raycast(p, d, out RaycastHit hit, 100))
        {
            points.Add(hit.point);
            if (hit.collider.tag == "Bumper")
            {
                checkRay(hit.point, Vector3.Reflect(d, hit.normal), count - 1);
            }
        }
    }

    private void OnDrawGizmos()
    {
        for (int i = 0; i < points.Count - 1; i++)
        {
            Gizmos.DrawLine(points[i], points[i + 1]);
        }
    }
}
