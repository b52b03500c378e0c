/*
 * Redraws a wobbling vertical line through a LineRenderer every updateFreq seconds, giving a crack
 * that flickers in place.
 */
using UnityEngine;

public class DeathDoorCracked : MonoBehaviour
{
    public float height;
    public int maxPoints;
    public float rangeMax;
    public AnimationCurve curve;

    LineRenderer lines;

    Vector3[] list;
    Vector3 start;
    Vector3 temp;

    public float updateFreq;
    float timer;

    void Start()
    {
        lines = GetComponent<LineRenderer>();
    }

    void Update()
    {
        // timer starts at zero, so the first redraw happens on the first frame.
        timer -= Time.deltaTime;
        if(timer < 0)
        {
            updateMesh();
            timer = updateFreq;
        }
    }

    void updateMesh()
    {
        if (maxPoints > 1)
        {
            if (list == null || list.Length != maxPoints)
            {
                list = new Vector3[maxPoints];
                lines.positionCount = maxPoints;
            }

            start = transform.position - (Vector3.up * height * 0.5f);
            // Points are spaced height / maxPoints apart going up from the bottom; for example,
            // height 10 with 5 points puts them 0, 2, 4, 6 and 8 above start.
            float perY = height / maxPoints;
            float curveGrab = 0f;

            list[0] = start;
            for (int i = 1; i < maxPoints; i++)
            {
                curveGrab = (((float)i) / ((float)maxPoints));
                temp = start + (Vector3.up * perY * i);
                // The curve, read at i / maxPoints, scales the random horizontal offset, so it
                // sets how far the crack wobbles at each height. The first point never wobbles.
                temp.x = start.x + (curve.Evaluate(curveGrab) * Random.Range(-rangeMax, rangeMax));
                temp.z = start.z + (curve.Evaluate(curveGrab) * Random.Range(-rangeMax, rangeMax));

                list[i] = temp;
            }

            lines.SetPositions(list);
        }
    }
}
