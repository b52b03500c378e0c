/*
 * Animates a set of splash rings that start one after another and keep looping while the effect is
 * playing. FixedUpdate raises cap and brings in the next ring once the previous one has moved past
 * an even spacing (gap). Update grows each active ring in width and height along a curve. Stop
 * lets the rings finish growing without restarting.
 */
using UnityEngine;

public class BigSplasher : MonoBehaviour
{
    public float speed = 1;
    public float width = 5f;
    public float height = 1f;
    public float randomHeightRange = 0.2f;
    public float randomTimerRange = 0.025f;
    public Transform[] rings;
    float[] tweens;
    public AnimationCurve curve;
    Vector3 tempScale;
    /// <summary>
    /// Index of the last active ring. Only rings 0..cap are animated.
    /// </summary>
    int cap;
    float[] yScaler;
    bool playing = false;
    bool started = false;
    float gap;

    // Start is called before the first frame update
    void Start()
    {
        tweens = new float[rings.Length];
        yScaler = new float[rings.Length];
        // Even spacing between ring starts. For example, four rings give 0.25.
        gap = 1f / tweens.Length;
        // The first ring starts at -0.5, so it runs half a unit of progress before it begins to
        // grow. Until Play is called its progress does not move, so cap stays 0.
        tweens[0] = -0.5f;
        yScaler[0] = Random.Range(1 - randomHeightRange, 1 + randomHeightRange);
        for (int i = 0; i < rings.Length; i++)
        {
            // tempScale still holds its default zero vector here, so all rings start invisible.
            rings[i].localScale = tempScale;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (started)
        {
            for (int i = 0; i <= cap; i++)
            {
                tweens[i] += Time.deltaTime * speed;
                // While playing, a ring past 1 restarts at 0 with a new random height. After Stop,
                // rings keep growing past 1.
                if (tweens[i] > 1 && playing)
                {
                    tweens[i] = 0;
                    yScaler[i] = Random.Range(1 - randomHeightRange, 1 + randomHeightRange);
                }
                tempScale.x = tempScale.z = tweens[i] * width;
                tempScale.y = curve.Evaluate(tweens[i]) * height * yScaler[i];
                rings[i].localScale = tempScale;
            }
        }
    }

    private void FixedUpdate()
    {
        if (cap < tweens.Length - 1)
        {
            if (tweens[cap] > gap)
            {
                cap++;
                // The new ring starts one gap behind the previous one, plus a small random jitter,
                // so the rings stay staggered.
                tweens[cap] = tweens[cap - 1] - gap + Random.Range(-randomTimerRange, randomTimerRange);
                yScaler[cap] = Random.Range(0.8f, 1.2f);
            }
        }
    }

    public void Play()
    {
        started = true;
        playing = true;
    }

    public void Stop()
    {
        playing = false;
    }
}
