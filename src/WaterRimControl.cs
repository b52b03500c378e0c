/*
 * Holds a rim material and speed settings. SingleRipple assigns its material here, and
 * ExecuteInEditMode makes the component run in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WaterRimControl : MonoBehaviour
{
    public Material waterRimMat;
    public float speed1;
    public float speed2;
    public float overallSpeedMultiplier = 1;

    float offset1 = 0,
        offset2 = 0;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
