/*
 * Runs a timed external push on the character. ApplyExternalVelocity starts the push, and each
 * frame the vector is scaled by a curve sampled from 0 to 1 across that time. The result goes to
 * CharacterMovementControl, and a zero vector is sent on the last frame.
 */
using UnityEngine;

public class CharacterKnockBack : MonoBehaviour {
	public AnimationCurve externalVelocityCurve;
	float externalVelocityMaxTime;
	float externalVelocityTimer;
	Vector3 externalVelocityVector;
	Vector3 externalForceVelocity;
	CharacterMovementControl control;
	AnimationCurve overrideCurve;

    protected virtual void Start()
    {
        control=GetComponent<CharacterMovementControl>();
    }

    public virtual void ApplyExternalVelocity(Vector3 vector, float time, AnimationCurve curve=null) {
		// Non-positive times are ignored, so the later division never sees a zero maximum.
		if(time>0f) {
			externalVelocityVector=vector;
			externalVelocityTimer=externalVelocityMaxTime=time;
			overrideCurve=curve;
		}
	}

	void Update() {
		updateExternalForce();
	}

	void updateExternalForce() {
		if(externalVelocityTimer>0) {
			// With time 0.5 and 0.1 s elapsed, the timer is 0.4 and the curve is sampled at 0.2.
			float ePos=1-(externalVelocityTimer/externalVelocityMaxTime);
			float forcePower=overrideCurve==null?
				externalVelocityCurve.Evaluate(ePos):overrideCurve.Evaluate(ePos);
			externalForceVelocity=externalVelocityVector*forcePower;
			externalVelocityTimer-=Time.deltaTime;
			if(externalVelocityTimer<=0) {
				externalForceVelocity=Vector3.zero;
			}
			control.SetExternalVelocity(externalForceVelocity);
		}
	}
}
