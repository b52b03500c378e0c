/*
 * Plays a scale animation once Trigger is called, then replaces the object with the poof prefab.
 * tween advances by unscaled time over maxTime seconds, so it runs even when the time scale is
 * zero. X and Z follow scaleCurveX and Y follows scaleCurveY. A child light's range tracks 25
 * times the X scale every frame.
 */
using UnityEngine;

public class PotheadTank : MonoBehaviour
{
    public AnimationCurve scaleCurveX;
    public AnimationCurve scaleCurveY;
    public float maxTime;
    private float tween;

    public GameObject poof;

    private bool go;
    
    public void Trigger()
    {
        go = true;
    }


    Vector3 newScale;
    Light theLight;
    // Use this for initialization
    void Start()
    {
        theLight = GetComponentInChildren<Light>();
    }

    // Update is called once per frame
    void Update()
    {
        if(theLight)
            theLight.range = transform.localScale.x*25f;
        if (go&&tween<1f)
        {
            tween += Time.unscaledDeltaTime/maxTime;
            newScale.x = newScale.z = scaleCurveX.Evaluate(tween);
            newScale.y = scaleCurveY.Evaluate(tween) ;
            transform.localScale = newScale;
            // Spawns the effect at this pose and destroys the object once tween reaches 1; the
            // tween < 1 guard stops any further scaling.
            if(tween>=1f)
            {
                Instantiate(poof, transform.position, transform.rotation);
                Destroy(gameObject);
            }
        }
    }
}
