/*
 * Swings the local yaw ±30 degrees on a sine wave at speed cycles per second, with X fixed at −90.
 */
using UnityEngine;

public class RotationSine : MonoBehaviour
{
    public float speed = 0;
    float angle;
    float tween;

    // Update is called once per frame
    void Update()
    {
        tween += Time.deltaTime * speed;
        if (tween > 1)
            tween -= 1;
        angle = Mathf.Sin(tween*Mathf.PI*2.0f)*30;
        transform.localRotation = Quaternion.Euler(-90, angle, 0);
    }
}
