/*
 * Slides two door halves apart while the lock is open and back together when it is locked, using
 * separate curves over openTime seconds. The open sound plays only once in the door's lifetime.
 */
using UnityEngine;

public class SlidingDoor : BaseLock
{
    public Transform leftDoor;
    public Transform rightDoor;

    public AnimationCurve openCurve;
    public AnimationCurve closeCurve;
    public float openTime;

    public float maxOpenDistance;

    float openTween;

    protected override void Start ()
	{
		base.Start ();
		// If the keys are already unlocked at load, the door starts fully open and plays no sound.
		if(KeysAreUnlocked())
		{
		    playedOpenSound = true;
		    openTween = 1f;
		    setOpenValue(1f);
		}
	}

	bool playedOpenSound;

	protected override void Update()
	{
		base.Update ();
		if(IsUnlocked())
		{
		    if(!playedOpenSound)
		    {
		        playedOpenSound = true;
		        SoundEngine.Event("PotDoorOpen", gameObject);
		    }
			if(openTween < 1f)
			{
				openTween += Time.deltaTime / openTime;
				if(openTween > 1f)
				{
					openTween = 1f;
				}

				setOpenValue(openCurve.Evaluate(openTween));
			}
		}
		else
		{
			if(openTween > 0f)
			{
				// Closing runs the same tween backward, so a half-open door closes in half of
				// openTime.
				openTween -= Time.deltaTime / openTime;
				if(openTween < 0f)
				{
					openTween = 0f;
				}

				setOpenValue(closeCurve.Evaluate(openTween));
			}
		}
	}

	void setOpenValue(float value)
	{
	    // The halves move in mirror along local x: a value of 0.5 with maxOpenDistance 2 puts the
	    // left half at -1 and the right at +1.
	    leftDoor.localPosition = (Vector3.right * -value) * maxOpenDistance;
	    rightDoor.localPosition = (Vector3.right * value) * maxOpenDistance;
	}

}
