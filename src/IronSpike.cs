/*
 * A spike that drops on request. Drop starts a countdown of t seconds. During the first half the
 * spike shifts by endPos, and for the whole countdown it moves vertically along dropCurve.
 * IsFinished reports when the countdown is over.
 */
using UnityEngine;

public class IronSpike : MonoBehaviour
{
    public AnimationCurve dropCurve;
    float maxDropTime;
    Vector3 startPos;
    public Vector3 endPos;

    float timer;
    float alignTimer;

    bool dropped;
    // Start is called before the first frame update
    void Start()
    {
        startPos = transform.localPosition;
    }

    public void Drop(float t)
    {
        dropped = true;
        timer = maxDropTime = t;
        alignTimer = t * 0.5f;
    }

    // Update is called once per frame
    void Update()
    {
        if (dropped && timer > 0)
        {
            timer -= Time.deltaTime;

            if (timer <= 0)
            {
                timer = 0;
            }

            alignTimer -= Time.deltaTime;
            if (alignTimer <= 0)
            {
                alignTimer = 0;
            }

            float progress = timer / maxDropTime;
            // With t = 1, halfway through the alignment is complete and progress is 0.5. The curve
            // input is then 1 - 0.25 = 0.75, so most of the curve is covered early.
            setPosition(1 - (alignTimer / (maxDropTime * 0.5f)), 1- (progress*progress));
        }
    }

    void setPosition(float a, float t)
    {
        Vector3 end = endPos;
        transform.localPosition = startPos + (end*a) + (Vector3.up * dropCurve.Evaluate(t));
    }

    public bool IsFinished()
    {
        return dropped && timer <= 0;
    }
}
