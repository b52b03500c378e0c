/*
 * Scrubs the eye's dilation animation every frame, either to the inspector value or to a smoothed
 * random target when canAutoDilate is set. Twitch picks a new random look offset at random
 * intervals, and a follower object eases toward it. PulseChromatic shakes the screen and maxes the
 * chromatic effect, which Update then eases off over three seconds through chromaCurve. Start must
 * run before SetDilation or SetRotSpeed, since both use the Animator it fetches.
 */
using UnityEngine;

public class TruthEye : MonoBehaviour {

	public GameObject lookTarget; 
	public GameObject lookTargetTwitch; 
	public GameObject lookTargetTwitchLerp; 
	
	public float twitchLerp;
	
	Animator anim;
	public float twitchMaxDist;
	public float twitchMaxTime;
	public float twitchMinTime;
	float twitchTimer;
	float currTwitchWait;
	
	public float dilation;
	float dilationInternal;
	float targetDilation;
	public bool canAutoDilate;
	
	float chromaTween;
	public AnimationCurve chromaCurve;
	
	public void PulseChromatic()
	{
		ScreenShake.ShakeXY(12, 8, 35, 0f, null);
		chromaTween = 1;
		PostprocessingControl.instance.SetChromaticValue(chromaTween);
	}
	
	/// <summary>
	/// Starts true so the first frame with canAutoDilate copies dilation into dilationInternal, and
	/// auto dilation starts from the current pose instead of zero.
	/// </summary>
	bool wasCutsceneDilating = true;
	
	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator>();
		
		SetRotSpeed(0.4f);
	}
	
	void Update()
	{

		if(canAutoDilate)
		{
			if(wasCutsceneDilating)
			{
				wasCutsceneDilating = false;
				dilationInternal = dilation;
			}
			SetDilation(dilationInternal);
		}
		else
		{
			SetDilation(dilation); 
		}
		
		twitch();
		
		if(chromaTween > 0)
		{
			// chromaTween falls from 1 to 0 in three seconds, so the curve is sampled from 0 up to
			// about 1.
			chromaTween -= Time.deltaTime / 3f;
			
			PostprocessingControl.instance.SetChromaticValue( chromaCurve.Evaluate(1 - chromaTween) );
		}
	}
	
	public void Cut()
	{
		lookTargetTwitchLerp.transform.position = lookTargetTwitch.transform.position;
	}
	
	void twitch()
	{
		if(twitchTimer < currTwitchWait)
		{
			twitchTimer += Time.deltaTime;
		}
		else
		{
			twitchTimer = 0;
			currTwitchWait = Random.Range(twitchMinTime, twitchMaxTime);
			// A random unit direction times a random length keeps the twitch offset within
			// twitchMaxDist of its parent.
			lookTargetTwitch.transform.localPosition =
				new Vector3(Random.Range(-1f,1f), Random.Range(-1f,1f), Random.Range(-1f,1f)).normalized
				*
				Random.Range(0f, twitchMaxDist);
				
			targetDilation = Random.Range(0f, 0.4f);
		}
		lookTargetTwitchLerp.transform.position = Vector3.Lerp(lookTargetTwitchLerp.transform.position, lookTargetTwitch.transform.position, Time.deltaTime * twitchLerp);
		
		if(canAutoDilate)
		{
			dilationInternal = Mathf.Lerp(dilationInternal, targetDilation, Time.deltaTime * 10);
		}
	}
	
	public void SetDilation(float value)
	{
		// Plays the dilation state on layer 2 at normalized time value, so value chooses a pose in
		// the clip rather than starting playback.
		anim.Play("TRUTH_Dilation", 2, value);
	}
	
	float rotSpeed = 0.4f;
	///<summary>Change the speed of the eye's overall rotation animation.</summary>
	public void SetRotSpeed(float value)
	{
		rotSpeed = value;
		anim.SetFloat("rot_speed", rotSpeed);
	}
}
