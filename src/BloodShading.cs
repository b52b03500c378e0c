/*
 * Grows a blood mesh by raising the material's _SliceAmount from startBloodValue toward 1 while
 * enlarging the transform from scaleVector; Trigger restarts from those start values.
 */
using UnityEngine;


public class BloodShading : MonoBehaviour
{
    public float speed = 1.0f;
    public float scaleModifier = 1.0f;
    public float bloodSpeed;
    public float moveSpeed;
    public float startBloodValue;
    public Vector3 scaleVector, scaleSpeed;

    private Vector3 scale;
    
    private Material mat;
    private float bloodValue;
    
    private bool butts;

    void Start()
    {
        startBlood();
    }

    void startBlood()
    {
        butts = true;
        bloodValue = startBloodValue;
        scale = scaleVector;
        transform.localScale = scale;
        Renderer r = GetComponentInChildren<MeshRenderer>();
        // Renderer.material returns a per-renderer instance, so the slice value set here does not
        // affect other objects that share the material.
        mat = r.material;

    }
	// Update is called once per frame
	void Update ()
    {
        if (bloodValue < 1.0f)
        {
            // Example: bloodSpeed 0.01 with speed 1 adds 0.5 per second, so starting from 0 the
            // value passes 1 after about 2 s.
            bloodValue += bloodSpeed * speed * Time.deltaTime * 50;
        }

        // The frame that pushes the value past 1 skips both the shader update and the scale step,
        // and nothing changes after that.
        if (bloodValue <= 1)
        {
            mat.SetFloat("_SliceAmount", bloodValue);
            scale += scaleSpeed * speed * Time.deltaTime * 50;
            transform.localScale = scale * scaleModifier;
        }
    }

    public void Trigger()
    {
        startBlood();
    }
}
