/*
 * Animates one ripple's material cutoff from full toward 0.05 and back up to 1 over its lifetime,
 * then destroys it. It also hands its material to WaterRimControl.
 */
using UnityEngine;

public class SingleRipple : MonoBehaviour
{
    public float lifetime;
    Material mat;

    float offset = 0.05f;
    float fadeIn = 1f;

    // Start is called before the first frame update
    void Start()
    {
        MeshRenderer renderer = GetComponentInChildren<MeshRenderer>();
        mat = renderer.material;
        GetComponent<WaterRimControl>().waterRimMat = mat;
        mat.SetFloat("_Cutoff", 1f);
    }

    // Update is called once per frame
    void Update()
    {
        // offset climbs from 0.05 to 1 over lifetime. fadeIn drops from 1 to 0 within 0.1 seconds,
        // so the cutoff starts near 1, dips, and then rises until the ripple is removed.
        offset += Time.deltaTime * Time.timeScale / lifetime;
        fadeIn -= Time.deltaTime * Time.timeScale / 0.1f;
        if(fadeIn < 0)
        {
            fadeIn = 0f;
        }
        float newOffset = offset + fadeIn;
        if(newOffset < 0.05f) { newOffset = 0.05f; }
        mat.SetFloat("_Cutoff", newOffset);
        if (offset >= 1f)
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        if (mat != null)
        {
            Destroy(mat);
        }
    }
}
