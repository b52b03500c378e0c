/*
 * Makes a squash-and-stretch effect by treating jiggleAmount as a spring offset. Jiggle sets a
 * speed, Update pulls that speed toward zero offset and applies the offset to the scale, and
 * FixedUpdate damps both values. Height scales by 1 plus the offset, and width by 1 minus a fifth
 * of it.
 */
using UnityEngine;

public class Jiggler : MonoBehaviour {
    public float dampening = 0.9f;
    public float speedDampening = 0.9f;
    float jiggleAmount;
    float speed;
    float min = 0.01f;
    float accel;

    Vector3 scaleVector = new Vector3(1f, 1f, 1f);
    float targetJiggle = 0f;
    float targetTween;

    float scale;

    void Start ()
    {
        Jiggle(0.5f);
    }
	
	void Update ()
    {
        if (jiggleAmount > min)
        {
            speed -= min;
        }
        else if (jiggleAmount < -min)
        {
            speed += min;
        }
        jiggleAmount += speed * 60f * Time.deltaTime;
        scale = 1f + jiggleAmount;
        // The clamp keeps the height at or above 0.2 even under a deep squash.
        if (scale < 0.2f)
        {
            scale = 0.2f;
        }
        scaleVector.y = scale;
        scaleVector.x = scaleVector.z = 1f - (jiggleAmount * 0.2f);
        transform.localScale = scaleVector;
	}

    void FixedUpdate ()
    {
        jiggleAmount *= dampening;
        speed *= speedDampening;
    }

    public void Jiggle (float power)
    {
        speed = power * 0.25f;
    }

    public void AccelJiggle(float power)
    {
        speed += min * power;
    }

    public void ExternalDampening (float value)
    {
        speed *= value;
        jiggleAmount *= value;
    }
}
