/*
 * Turns the object about Y every LateUpdate by an accumulated angle, with speed read from
 * animation curves driven by a 0–1 tween. The Start*Spin methods set a multiplier, which picks the
 * curve, scales both the ramp rate and the turn rate, and opens the sibling ObjectRing. EndSpin
 * closes the ring. It then either lets speed run down the de-acceleration curve or, when instant,
 * zeroes speed and eases the angle back to about 45 degrees. HardStop and Die pin speed and tween
 * at zero.
 */
using UnityEngine;

public class FlowerBase : MonoBehaviour
{
    public float speedMultiplier = 1;

    public AnimationCurve accelCurve;
    public AnimationCurve hyperCurve;
    public AnimationCurve slowCurve;
    public AnimationCurve deAccelCurve;
    private float accelTween;
    public float accelTime = 2;
    private bool spin = false;

    private float speed;

    private float angle = 45;

    private ObjectRing ring;

    private void Start()
    {
	    ring = GetComponent<ObjectRing>();
    }

    private bool forceRotation = false;
    private Vector3 rotation;
    private float hyperMulti = 1f;
    private bool dropSpeed = false;
    private bool wasUnder = false;
    private float dropAngle;
    private bool stopAll;
    private bool dead;

    private void LateUpdate()
    {
	    rotation = transform.eulerAngles;

	    // The deltaTime*60 factor makes speed degrees per frame at 60 fps; speed 2 with hyperMulti
	    // 5 adds 10 degrees each such frame.
	    angle += speed * speedMultiplier * hyperMulti * (Time.deltaTime*60);
	    // Only one wrap per frame and only upward.
	    if (angle >= 360)
	    {
		    angle -= 360;
	    }

	    // Existing z tilt is kept; x is always reset to 0.
	    transform.rotation = Quaternion.Euler(0, -angle, rotation.z);

	    if (spin)
	    {
		    // A larger multiplier shortens the ramp: accelTime 2 with hyperMulti 5 reaches full
		    // tween in 0.4 s.
		    accelTween += Time.deltaTime / (accelTime / hyperMulti);
		    if (accelTween > 1)
		    {
			    accelTween = 1;
		    }

		    // The Start methods set 5, 1 or 0.8, which select the hyper, normal and slow curves in
		    // turn.
		    if (hyperMulti > 1.1f)
		    {
			    speed = hyperCurve.Evaluate(accelTween);
		    }
		    else if(hyperMulti > 0.9f){
			    speed = accelCurve.Evaluate(accelTween);
		    }
		    else 
		    {
			    speed = slowCurve.Evaluate(accelTween);
		    }
	    }
	    else 
	    {
			if(!stopAll)
			{
				if (forceRotation)
				{	
					accelTween = 0;
					speed = 0;
					// Below 45 the angle drifts toward 50, and above 60 toward 405, the same
					// heading as 45. Angles from 45 to 60 are left as they are.
					if (angle < 45)
					{
					    angle = Mathf.LerpAngle(angle, 50, Time.deltaTime / 1f);
					}
					else if (angle > 60)
					{
					    angle = Mathf.LerpAngle(angle, 45 + 360, Time.deltaTime / 1f);
					}
				}
				else
				{
					
					// Spin-down uses plain accelTime, not scaled by hyperMulti.
					accelTween -= Time.deltaTime / accelTime;
					if (accelTween < 0)
					{
						accelTween = 0;
					}
					speed = deAccelCurve.Evaluate(accelTween);
				}
			}
			else
			{
				// Repeats every frame until a Start*Spin clears stopAll.
				speed = accelTween = 0;
			}
	    }
    }

    public void StartSpin()
    {
	    stopAll = false;
	    spin = true;
	    hyperMulti = 1;
	    ring.Open();
    }
    public void StartSlowSpin()
    {
	    stopAll = false;
	    spin = true;
	    hyperMulti = 0.8f;
	    ring.Open();
	}
    
    public void StartHyperSpin()
    {
	    stopAll = false;
	    spin = true;
	    hyperMulti = 5;
	    ring.Open();
    }

    public void EndSpin(bool instant=true)
    {	
        Debug.Log("END SPIN");
		// With the default true, the forced-rotation branch eases the angle; false lets speed run
		// down the curve.
		forceRotation = instant;
		wasUnder = dropSpeed = false;
		spin = false;
		ring.Close();
    }

    public void HardStop()
    {
        stopAll = true;
    }

    public void Die()
    {
	    // Die also calls ring.Die instead of Close.
	    HardStop();
	    dead = true;
	    spin = false;
		ring.Die();
    }

    public float GetSpeed()
    {
        return speed;
    }
}
