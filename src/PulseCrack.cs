/*
 * Moves a cracking effect one stage forward each time Trigger is called. It swaps every child
 * renderer to the next material in matList and animates the shader's _Radius from hitPos through
 * curve over maxTime. After three triggers, or while final is set, the first child jitters harder
 * and harder over five seconds. ShakeX, ShakeY and EndShake are separate calls for screen shakes
 * and a chromatic pulse.
 */
using UnityEngine;

public class PulseCrack : MonoBehaviour
{
    public Material[] matList;
    public bool final;
    public Transform hitPos;

    Transform root;

    MeshRenderer[] renderers;

    public bool dontFade;

    MaterialPropertyBlock _propBlock;

    public AnimationCurve curve;

    bool triggered;

    public float maxTime;
    float tween;

    int index;

    Vector3 shake;

    float endTween;

    private void Start()
    {
        renderers = GetComponentsInChildren<MeshRenderer>();
        _propBlock = new MaterialPropertyBlock();
        // updateFinal moves this first child, so the object needs at least one child.
        root = transform.GetChild(0);
    }

    public void Trigger()
    {
        triggered = true;
        tween = 0f;

        if (matList.Length > 0)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                // index has no upper bound, so matList needs one entry for every trigger.
                renderers[i].material = matList[index];
            }

            index++;
            Debug.Log(" - CRACK MAT: " + index);
        }
    }

    public void ShakeX()
    {
        ScreenShake.ShakeXY(20, 4f, 16);
    }
    public void ShakeY()
    {
        ScreenShake.ShakeXY(4f, 20, 16);
    }

    private void Update()
    {
        if (triggered)
        {
            if (tween < 1f)
            {
                tween += Time.deltaTime / maxTime;
            }
            if (tween >= 1)
            {
                triggered = false;
            }

            for (int i = 0; i < renderers.Length; i++)
            {
                // The block is read back first so that values other than the two set here are
                // kept.
                renderers[i].GetPropertyBlock(_propBlock);
                if (final)
                {
                    _propBlock.SetFloat("_Radius", 1f);
                }
                else
                {
                    // The radius grows by 3 with each trigger; for example, after the second
                    // trigger index is 2, so it runs curve + 6. While final is set, the radius is
                    // held at 1.
                    _propBlock.SetFloat("_Radius", curve.Evaluate(tween) + (index * 3));
                }
                if (hitPos)
                {
                    _propBlock.SetVector("_SourcePoint", hitPos.position);
                }

                renderers[i].SetPropertyBlock(_propBlock);
            }
        }
        // This runs every frame once index reaches 3 or final is set, whether or not triggered is
        // set.
        if (index >= 3 || final)
        {
            updateFinal();
        }
    }

    void updateFinal()
    {
        if (endTween < 1)
        {
            endTween += Time.deltaTime / 5;
        }
        // The offset is at most 0.04 units per axis at full strength, and endTween reaches 1 after
        // five seconds.
        shake.x = Random.Range(-1f, 1f) * endTween * 0.04f;
        shake.y = Random.Range(-1f, 1f) * endTween * 0.04f;
        shake.z = Random.Range(-1f, 1f) * endTween * 0.04f;
        root.localPosition = shake;

        Debug.Log("SHAKE ME: " + endTween);
    }
    public void EndShake()
    {
        // Clearing final releases the fixed radius, but the jitter continues while index is 3 or
        // more.
        final = false;
        PostprocessingControl.instance.ShakeChromatic(1f, 4f);
    }
}
