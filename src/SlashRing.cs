/*
 * Drives one slash arc effect. Trigger resets a cutoff value and the scale, and Update then moves
 * the value through tweenCurve into the material's _Cutoff each frame while fading a child light.
 * Successive Trigger calls alternate which side the arc is mirrored to, unless turnOffFlip pins
 * it. init is lazy, so Trigger works before Start has run.
 */
using UnityEngine;
public class SlashRing : MonoBehaviour {

    public float swingTime;
    public AnimationCurve tweenCurve;
    public bool turnOffFlip = false, flipForceValue = false;

    private float globalScale = 1f;
    new private Renderer renderer;
	new private Material material;
    private Light lightSource;
    private float value = 1f;
    public float startValue;
	private bool initialised = false, flipper;
    private float scale;
    private bool lightOn;

    // Use this for initialization
    void Start () {
        init();
    }

    private void init()
    {
        if (!initialised)
        {
            initialised = true;
            renderer = GetComponent<Renderer>();
            material = renderer.material;
            material.SetFloat("_Cutoff", 1f);
            lightSource = GetComponentInChildren<Light>();

            if (turnOffFlip)
            {
                flipper = flipForceValue;
            }

            globalScale = transform.localScale.x;
        }
    }

	public void SetDirection(bool d){
		flipper = d;
	}

    public void Trigger(float s = 1f, string wwiseEventId = "SwordSwing")
    {
        init();
        lightOn = true;
        // Scale is relative to the x scale captured in init, so s = 2 with a local x scale of 0.5
        // gives 1; a negative x below mirrors the arc.
        scale = s * globalScale;
        value = startValue;
		renderer.material.SetFloat("_Cutoff", value);
		if(flipper){
        	transform.localScale = new Vector3(scale, scale, scale);				
		}else{
			transform.localScale = new Vector3(-scale, scale, scale);				
		}
		// The side flips after each swing, then turnOffFlip overrides the flip back to
		// flipForceValue.
		flipper = !flipper;

        if (turnOffFlip)
        {
            flipper = flipForceValue;
		}
		if(lightSource){
			lightSource.enabled = true;
		}
	}

	private void Update() {
		// value rises by 1 every swingTime seconds, so with swingTime 0.25 a trigger starting at 0
		// reaches 1 a quarter second later; it keeps rising with no clamp.
		value += Time.deltaTime/swingTime;
		renderer.material.SetFloat("_Cutoff", tweenCurve.Evaluate(value));
		if(lightOn && (lightSource != null))
		{
			// Intensity falls linearly as value rises, and the light switches off once value
			// reaches 1.
			lightSource.intensity = 1 - value;
		    if(value >= 1)
		    {
		        lightOn = false;
		        lightSource.enabled = false;
		    }
		}
	}

	public bool GetDirection(){
		return flipper;
	}

	public void Hide(){
		// The next Update overwrites this _Cutoff with the curve evaluated at value, which carries
		// on upward from 1.
		value = 1;
		renderer.material.SetFloat("_Cutoff", 1);
	}

	public void SetColor(Color c){
        // SetColor can run before init, so it looks up the renderer and light itself when they are
        // not yet set.
        if(renderer == null)
        {
            renderer = GetComponent<Renderer>();
            material = renderer.material;

            if (lightSource == null)
            {
                lightSource = GetComponentInChildren<Light>();
            }
        }
		material.SetColor("_Color", c);
		if(lightSource){
			lightSource.color = c;
		}
	}
}
