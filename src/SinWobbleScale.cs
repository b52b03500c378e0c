/*
 * Loops a scale offset from an animation curve. timer runs from 0 to 1 at speed cycles per second,
 * and the curve value times wobblePower is added to the scale captured at Start.
 */
using UnityEngine;

public class SinWobbleScale : MonoBehaviour {
    Vector3 startScale; // The scale of the object on start.

    public Vector3 wobblePower; // The amount to wobble on the x, y, and z, axis. 
    public AnimationCurve curve;
    private float timer; // A timer used to count up and loop.
    public float speed = 1f;
    public float randomOffset;
    
	// Use this for initialization
	private void Start ()
    {
        startScale = transform.localScale; // Set the start scale to the objects current scale on start.

        if (randomOffset > 0)
        {
            timer += Random.Range(0f, randomOffset);
        }
	}

    // Update is called once per frame
    private void Update ()
    {
        timer += Time.deltaTime * speed; // Increment timer by delta time.
        // Subtracting 1 keeps the overshoot instead of losing it. A single step past 2 would leave
        // timer above 1 for one frame.
        if (timer > 1f) { timer--; } // If the timer passes one, wrap it around.

        transform.localScale = startScale + wobblePower * curve.Evaluate(timer);
        // Set the scale of the object to the start scale plus a scale based on the curve at the current time.
    }
}
