/*
 * Each frame, turns the object about rotateAxis by an accumulating angle and pulses the material's
 * _DissolveAmount around baseDissolve along a sine wave.
 */
using UnityEngine;

public class SoulSphere : MonoBehaviour
{

    public Vector3 rotateAxis;
    public float rotateSpeed;
    public float oscSpeed;
    public float oscAmount;
    public float baseDissolve = .3f;

    MeshRenderer mRend;
    MaterialPropertyBlock _propBlock;

    float glow;
    float dissolve;

    float timer;
    float angle;

    // Start is called before the first frame update
    void Start()
    {
        mRend = GetComponent<MeshRenderer>();

        _propBlock = new MaterialPropertyBlock();
    }

    // Update is called once per frame
    void Update()
    {

        timer += Time.deltaTime * oscSpeed;
        angle += Time.deltaTime * rotateSpeed;
        // With baseDissolve 0.3 and oscAmount 0.1, dissolve swings between 0.2 and 0.4.
        dissolve = baseDissolve + (Mathf.Sin(timer) * oscAmount);

        // The property block overrides the value for this renderer only, leaving the shared
        // material unchanged.
        mRend.GetPropertyBlock(_propBlock);

        _propBlock.SetFloat("_DissolveAmount",dissolve);

        mRend.SetPropertyBlock(_propBlock);

        // angle is in degrees and replaces the whole local rotation each frame.
        transform.localRotation= Quaternion.AngleAxis(angle, rotateAxis);
    }
}
