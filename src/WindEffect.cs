/*
 * Moves a wind trail through four timed phases and then destroys it. It fades in while moving
 * along the wind, then moves idly, then loops the motion a full circle about the wind direction
 * turned 90 degrees around the vertical, then fades out while moving straight.
 */
using UnityEngine;

public class WindEffect : MonoBehaviour
{
    public float speed;
    public float fadeInTime;
    public float idleTime;
    public float loopTime;
    public float endTime;
    public float extraLoopSpeed;

    public Color color;
    TrailRenderer trail;
    Vector3 axis;
    float timer;
    Material trailMat;
    float alpha;
    Vector3 windVector;

    float useExtraSpeed;
    float angle;

    void Start () {
        trail = GetComponent<TrailRenderer>();
        windVector = transform.forward;

        trailMat = trail.material;

        alpha = color.a;
    }
	
	void Update () {
        if (WindControl.instance)
            windVector = WindControl.instance.transform.forward;

        timer += Time.deltaTime;

        // Example: fadeInTime 1, idleTime 2, loopTime 1 and endTime 1 give a fade-in to 1 s, idle
        // to 3 s, loop to 4 s and fade-out to 5 s, with destruction after that.
        if (timer < fadeInTime)
        {
            move();
            color.a = (timer / fadeInTime) * alpha;
            trailMat.color = color;
        }
        else if (timer < fadeInTime + idleTime)
        {
            move();
        }
        else if (timer < fadeInTime + idleTime + loopTime)
        {
            doLoop();
        }
        else if (timer < fadeInTime + idleTime + loopTime + endTime)
        {
            color.a = (1f - ((timer - fadeInTime - idleTime - loopTime) / endTime)) * alpha;
            trailMat.color = color;
            transform.position += (windVector) * Time.deltaTime * (speed + useExtraSpeed);
        }
        else
        {
            Destroy(gameObject);
        }

        // After the idle phase, extra speed grows by 1 per second until it reaches extraLoopSpeed,
        // possibly overshooting by one frame's step.
        if (timer > (fadeInTime + idleTime) && useExtraSpeed < extraLoopSpeed)
        {
            useExtraSpeed += Time.deltaTime * 1f;
        }
    }

    private void move()
    {
        transform.position += windVector * Time.deltaTime * speed;
    }

    private void doLoop()
    {
        axis = Quaternion.Euler(0f, -90f, 0f) * windVector;
        angle = (timer - fadeInTime - idleTime) / loopTime;
        transform.position += Quaternion.AngleAxis(angle * 360f, axis) * (windVector * (speed + useExtraSpeed) * Time.deltaTime);
    }
}
