/*
 * Builds a ring of prefab copies under this transform at Start and animates them open or closed
 * one at a time. Open and Close restart a sweep that, every timeBetweenCalls fixed seconds, sets
 * the next animator's open flag until all count have been set.
 */
using UnityEngine;

public class ObjectRing : MonoBehaviour
{
    public GameObject prefab;

    public int count;

    public float timeBetweenCalls = 0.02f;

    private Animator[] animators;

    /// <summary>
    /// Any value at or above count means no sweep is running; 9999 keeps it idle until Open or
    /// Close.
    /// </summary>
    private int currentIndex = 9999;

    private float timer;

    private bool open;

    private void Start()
    {
        generate();
    }

    private void generate()
    {
        animators = new Animator[count];
        // Segments are spread evenly around the local X axis; count 12 places them 30 degrees
        // apart.
        float angleStep = 360f / (float)count;
        float angle = 0f;
        for (int i = 0; i < count; i++)
        {
            GameObject segment = Object.Instantiate(prefab, base.transform.position, Quaternion.identity);
            segment.transform.SetParent(base.transform);
            segment.transform.localRotation = Quaternion.Euler(angle, 0f, 90f);
            animators[i] = segment.GetComponent<Animator>();
            angle += angleStep;
        }
    }

    private void FixedUpdate()
    {
        updateAnim();
    }

    private void updateAnim()
    {
        if (currentIndex < count)
        {
            timer -= Time.fixedDeltaTime;
            if (timer <= 0f)
            {
                timer = timeBetweenCalls;
                animators[currentIndex].SetBool("open", open);
                currentIndex++;
            }
        }
    }

    public void Open()
    {
        open = true;
        currentIndex = 0;
        timer = timeBetweenCalls;
    }

    public void Close()
    {
        open = false;
        currentIndex = 0;
        timer = timeBetweenCalls;
    }

    public void Die()
    {
        for (int i = 0; i < animators.Length; i++)
        {
            // Freezes every segment in its current pose.
            animators[i].enabled = false;
        }
    }
}
