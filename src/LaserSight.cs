/*
 * While charging, draws a line from the left hand along -forward. It ends at the first hit within
 * 100 units, continues with reflections off colliders tagged Bumper, or runs 30 units out when
 * nothing is hit. The line is hidden when not charging, and the last points are also drawn as
 * gizmos.
 */
using UnityEngine;
using System.Collections.Generic;

public class LaserSight : _ArrowPower {
    LineRenderer lines;

    protected override void Start()
    {
        base.Start();
        lines = GetComponent<LineRenderer>();
    }

    List<Vector3> points = new List<Vector3>();

	void FixedUpdate () {
		if(IsCharging()){
            points.Clear();
            points.Add(leftHandTransform.position);
            RaycastHit hit;
            // The ray starts one unit from the hand along the aim direction.
            if(Physics.Raycast(leftHandTransform.position-transform.forward,-transform.forward,out hit, 100))
            {
                points.Add(hit.point);
                if(hit.collider.tag == "Bumper")
                {
                    checkRay(hit.point, Vector3.Reflect(-transform.forward, hit.normal), 4);
                }
            }else{
                points.Add(leftHandTransform.position-transform.forward*30);
            }
            lines.positionCount = points.Count;
            lines.SetPositions(points.ToArray());
            lines.enabled = true;
        }else{
            lines.enabled = false;
        }
	}

    void checkRay(Vector3 p, Vector3 d, int count)
    {
        RaycastHit hit;
        // count caps the bounces: each reflection lowers it, so checkRay adds at most four points.
        if(count > 0 && Physics.Raycast(p,d,out hit, 100))
        {
            points.Add(hit.point);
            if(hit.collider.tag == "Bumper")
            {
                checkRay(hit.point, Vector3.Reflect(d, hit.normal), count - 1);
            }
        }
    }

    void OnDrawGizmos()
    {
        for(int i = 0; i < points.Count-1; i++)
        {
            Gizmos.DrawLine(points[i],points[i+1]);
        }
    }
}
