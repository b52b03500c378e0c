/*
 * Turns the PoiViewer's IK toward this object while the player is within radius. Each physics step
 * percent changes by fixedDeltaTime / 0.5, so it reaches its 0.7 cap after 0.35 seconds inside the
 * radius and falls to 0 in 0.35 seconds outside. Any positive value is sent as the look power.
 */
using UnityEngine;

public class PointOfInterest : MonoBehaviour
{
    public float radius;
    private Vector3 diff;
    private float mag;
    private float percent = 0;

    private void FixedUpdate()
    {
        diff = PlayerGlobal.instance.transform.position - transform.position;
        mag = diff.magnitude;

        if(mag< radius)
        {
            percent += Time.fixedDeltaTime / 0.5f;
            if (percent > 0.7f)
            {
                percent = 0.7f;
            }
        }
        else
        {
            percent -= Time.fixedDeltaTime / 0.5f;
            if (percent < 0)
            {
                percent = 0;
            }
        }



        if (percent > 0)
        {
            PoiViewer.instance.LookAt(transform.position, percent);
        }
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position, radius);
    }

}
