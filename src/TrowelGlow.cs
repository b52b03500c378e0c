/*
 * Pulses the rim glow of this object's shared material at night while any seed is in
 * DropItem.activeSeedList, and holds it at 0 otherwise. Since the shared material is changed,
 * every renderer using it glows in step.
 */
using UnityEngine;

public class TrowelGlow : MonoBehaviour {

    private MeshRenderer mesh;
    private float tween;
    public float sinSpeed;

    private void Start()
    {
        mesh = GetComponent<MeshRenderer>();
        mesh.sharedMaterial.SetFloat("_RimTween", 0f);
    }

    void Update()
    {
        if (LightNight.nightTime)
        {
            if (DropItem.activeSeedList != null && DropItem.activeSeedList.Count > 0)
            {
                Debug.Log("seed count: " + DropItem.activeSeedList.Count);

                tween += sinSpeed * Time.unscaledDeltaTime;
                if (tween > (Mathf.PI * 2f))
                    tween -= (Mathf.PI * 2f);

                // The sine is mapped to 0 to 1 and then to 0.2 to 1, so the glow never fully fades
                // during a pulse.
                float t = (1f + Mathf.Sin(tween)) * 0.5f;

                mesh.sharedMaterial.SetFloat("_RimTween", Mathf.Lerp(0.2f, 1f, t));
            } else
            {
                if (tween > 0f)
                {
                    mesh.sharedMaterial.SetFloat("_RimTween", 0f);
                    tween = 0f;
                }
            }
        }
        else
        {
            mesh.sharedMaterial.SetFloat("_RimTween", 0f);
            tween = 0f;
        }
    }
}
