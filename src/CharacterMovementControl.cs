/*
 * Moves a Rigidbody character from an accumulated input velocity. TakeMovementInput adds
 * acceleration, and FixedUpdate damps and caps it. When overrideGravity is set,
 * updateVerticalSpeed then projects the velocity plus any external push onto the ground plane,
 * adds slip and a separately tracked gravitational velocity, and writes the result through
 * applyVelocity. Update turns the character toward its velocity.
 */
using UnityEngine;

public class CharacterMovementControl : MonoBehaviour {
	
	public bool useRootMotion;
    protected GroundSensor groundSensor;
	protected Rigidbody body;

	public float maxSpeed=2.0f;
	public float acceleration = 1.0f;
	public float slowDownMultiplier=0.9f;
	public float characterHeight=1f;
	float speedLimiter=1f;
	float rotationSpeed=20f;
	
    PlayerAnimation animControl;
	/// <summary>
	/// Holds only input-driven motion; gravity, knock-back and slip are kept apart and combined in
	/// updateVerticalSpeed.
	/// </summary>
	Vector3 velocity;
	Vector3 gravitationalVelocity;
	Vector3 externalForceVelocity;
	Vector3 slipVelocity;

	protected Vector3 lastInput;

	protected float slowDown=1;

	bool lastFrameOnGround;
	float pushOffTimer;
	
	protected bool shouldUpdateRotation=true;
	float targetRotationSpeed;

	protected float speedMultiplier=1f;

	bool limitVelocityToMaxSpeed=true;
	int spawnInTime=20;
	
	public bool overrideGravity=true;
	public bool alwaysAbsorbAngle;
	private float gravity=2f;
	protected float speedTurnThreshold=0.5f;
	float angle;
	float freezeTimer;
	float slipFactor;
	protected float defaultRotationOffset=180;
	/// <summary>
	/// Values of -1 or below mean there is no fade target. SetMaxSpeed sets one, and FixedUpdate
	/// then eases maxSpeed toward it.
	/// </summary>
	float targetMaxSpeed=-5f;

    // Start is called before the first frame update
    protected virtual void Start() {
        body=GetComponent<Rigidbody>();
        groundSensor=GetComponent<GroundSensor>();
        animControl=GetComponentInChildren<PlayerAnimation>();
		initAngle();
    }

	public void initAngle() {
		angle=transform.rotation.eulerAngles.y;
	}
    protected virtual void FixedUpdate() {
		if(targetMaxSpeed>-1f) {
			// At a 0.02 s step, a maxSpeed of 2 easing toward 4 becomes 2.08.
			maxSpeed=Mathf.Lerp(maxSpeed, targetMaxSpeed, Time.fixedDeltaTime*2f);
		}
		if(freezeTimer>0f) {
			freezeTimer-=Time.fixedDeltaTime;
		}
		if(targetRotationSpeed>0f) {
			rotationSpeed=Mathf.Lerp(rotationSpeed, targetRotationSpeed, Time.fixedDeltaTime*0.5f);
		}
		if(spawnInTime>0) {
			spawnInTime--;
			if(spawnInTime<=0) {
				// The body becomes non-kinematic only after spawnInTime physics steps have passed.
				body.isKinematic=false;
			}
		}
		if(speedLimiter<1f) {
			// After land zeroes it, speedLimiter recovers 20% of the remaining gap per step: 0,
			// 0.2, 0.36, 0.488.
			speedLimiter+=(1f-speedLimiter)*0.2f;
		}
        if(CanLimitVelocity()) {
            // slowDown applies for one step and is reset to 1 here. SlowDown(0.5) with a
            // multiplier of 0.9 scales horizontal velocity by 0.45 that step.
            velocity.x*=slowDownMultiplier*slowDown;
            velocity.z*=slowDownMultiplier*slowDown;
			slowDown=1f;
            if(velocity.magnitude>getMaxSpeed()) {
                velocity=velocity.normalized*getMaxSpeed();
            }
        }
		if(overrideGravity) {
			updateVerticalSpeed();
		}
    }

	void updateVerticalSpeed() {
		Vector3 v=velocity+externalForceVelocity;
		// The double cross product projects v onto the surface plane; for a unit normal this is v
		// minus its normal component. A zero v gives a zero newV.
		Vector3 newV=
			Vector3.Cross(
				Vector3.Cross(
					groundSensor.GetSurfaceNormal(),
					v.normalized
				),
				groundSensor.GetSurfaceNormal()
			)*
			v.magnitude;
		if(groundSensor.IsOnGround()&&gravitationalVelocity.y>=0) {
			if(animControl) {
				animControl.SetOnGround(true);
			}
			if(!lastFrameOnGround) {
				land();    
			}
			// Subtracting the surface normal presses the body into the ground. A slip factor of 1
			// removes all controlled motion and leaves only slip velocity.
			Vector3 dv=(newV*speedLimiter-groundSensor.GetSurfaceNormal())*(1f-GetSlipFactor());
			applyVelocity(dv+GetSlipVelocity(), false);
			gravitationalVelocity=Vector3.zero;
		}
		else {
			if(animControl&&groundSensor.GetGroundDistance()>2.5f) {
				animControl.SetOnGround(false);
			}
			lastFrameOnGround=false;
			// gravitationalVelocity is subtracted here. It grows along the surface normal each
			// airborne step and is damped by 2% in y.
			applyVelocity(newV-gravitationalVelocity+GetSlipVelocity(), false);
			gravitationalVelocity+=groundSensor.GetSurfaceNormal()*gravity;
			gravitationalVelocity.y*=0.98f;
		}
	}

	public void SetVerticalSpeed(float vy) {
		gravitationalVelocity.y=vy;
	}

	public void SlowDown(float s) {
		slowDown-=s;
		if(slowDown<0.2f) {
			slowDown=0.2f;
		}
	}

    virtual protected void applyVelocity(Vector3 v, bool force=false) {
		if(body!=null&&!useRootMotion) {
			body.velocity=v;
		}
		// The ledge push is checked against the body's velocity. pushOffTimer accumulates only
		// while grounded, slower than 15, and moving mostly along the ledge normal (dot above
		// 0.3). Every other case resets it to 0.
		Vector3 push=groundSensor.GetLedgeNormal()*body.velocity.magnitude;
		if(groundSensor.IsOnGround()&&push.magnitude>0f) {
			if(body.velocity.magnitude<15.0f) {
			    if(Vector3.Dot(body.velocity.normalized, push.normalized)>0.3f) {
				    pushOffTimer+=Time.fixedDeltaTime;
				    return;
				}
				else {
					pushOffTimer=0.0f;
				}
			}
		}
		pushOffTimer=0.0f;
    }

	public virtual bool CanLimitVelocity() {
		return limitVelocityToMaxSpeed;
	}
	public void SetCanLimitVelocity(bool value) {
		limitVelocityToMaxSpeed=value;
	}

	protected virtual void land() {
		// A speedLimiter of 0 removes planar velocity on the landing step, leaving only the push
		// into the ground; FixedUpdate then ramps it back.
		lastFrameOnGround=true;
		speedLimiter=0f;
	}

	public void SetDefaultRotationOffset(float a) {
		defaultRotationOffset=a;
	}

	protected virtual void Update()
    {
        if(shouldUpdateRotation && velocity.magnitude>speedTurnThreshold) {
            UpdateRotation(Time.deltaTime*rotationSpeed, velocity, defaultRotationOffset);
        }
    }
	public float GetRotationOffset() {
		return defaultRotationOffset;
	}

	public void SetRotationSpeed(float s) {
		rotationSpeed=s;
	}
	public void SetRotationSpeedFade(float s) {
		targetRotationSpeed=s;
	}
	public virtual void SetMaxSpeed(float tm) {
		targetMaxSpeed=tm;
	}

    public void UpdateRotation(float lerpSpeed, Vector3 v, float offset=180) {
		// Atan2(x, z) measures yaw from +Z toward +X. For v=(1,0,0) this gives 90°, and the
		// default offset of 180 makes it 270°.
		float targetAngle=Mathf.Atan2(v.x, v.z)*Mathf.Rad2Deg+offset;
		if(alwaysAbsorbAngle) {
			// Re-reading the transform each call keeps rotation changes made elsewhere.
			angle=transform.rotation.eulerAngles.y;
		}
		angle=Mathf.LerpAngle(angle, targetAngle, lerpSpeed);
		transform.rotation=Quaternion.Euler(0f, angle, 0f);
	}

	public void AbsorbCurrentAngle() {
		angle=transform.rotation.eulerAngles.y;
	}

	public virtual void FlipAngle() {
	}
	protected void flipAngle() {
		angle-=180f;
	}

	public virtual void TakeMovementInput(Vector3 inputVector, float accelMulti=1) {
		// Inputs of magnitude 0.1 or less leave lastInput unchanged. While freezeTimer runs, for
		// 0.2 s after ReleasedArrow, no velocity is added; the speed cap is left to FixedUpdate.
		if(inputVector.magnitude>0.1f) {
	        lastInput=inputVector.normalized;
		}
        if(freezeTimer<=0f) {
	        float acc=acceleration;
	        if(!groundSensor.IsOnGround()) {
	        	acc=0.8f*acceleration;
	        }
			if(EnchantController.instance) {
				accelMulti=EnchantController.instance.MovementSpeedModifier(accelMulti);
			}
	        Vector3 moveVector=inputVector*acc;
    	    velocity+=moveVector*accelMulti*Inventory.GetSpeedModifier();
    	}
    }

	/// <summary>
	/// Skips the enchantment and inventory modifiers, resets slowDown, and caps speed immediately.
	/// </summary>
	public virtual void TakeMovementInput_Cutscene(Vector3 inputVector, float accelMulti=1f) {
		if(inputVector.magnitude>0.1f) {
	        lastInput=inputVector.normalized;
		}
        if(freezeTimer<=0f) {
	        float acc=acceleration;
	        if(!groundSensor.IsOnGround()) {
	        	acc=0.8f*acceleration;
	        }
	        Vector3 moveVector=inputVector*acc;
    	    velocity+=moveVector*accelMulti;
			slowDown=1f;
            if(velocity.magnitude>getMaxSpeed()) {
                velocity=velocity.normalized*getMaxSpeed();
            }
    	}
    }

	public void MultiplyVelocity(float value) {
    	velocity*=value;
	}

	public void SetLastInput(Vector3 v) {
		lastInput=v;
	}

	public Vector3 GetLastInput() { 
		Debug.Log("Get last input");
		return lastInput;
	}

	public virtual void SetVelocity(Vector3 v) {
		velocity=v;
	}

	public virtual void SetVelocity(Vector3 v, bool allowY) {
		velocity=v;
		if(allowY) {
			body.velocity=v;
		}
	}

	public Vector3 GetVelocity() {
		return velocity+gravitationalVelocity;
	}

	public virtual Vector3 GetInputVector() {
		Debug.Log("Set input");
		return lastInput;
	}
	
	public void SetExternalVelocity(Vector3 v) {
		externalForceVelocity=v;
	}

	public Vector3 GetCentrePoint() {
		return Vector3.up*characterHeight;
	}

	public void SetSpeedMultiplier(float s) {
		speedMultiplier=s;
	}

	public void Jump(float power) {
		// Jump(5) stores y as -5. Because updateVerticalSpeed subtracts this vector, the body
		// moves up, and the grounded branch (which needs y ≥ 0) is skipped.
		gravitationalVelocity.y=-power;
	}

	public void SetGravity(float g) {
		gravity=g;
	}

	public bool IsOnGround() {
		if(groundSensor) {
			return groundSensor.IsOnGround();
		}
		// Without a sensor, the character counts as grounded.
		return true;
	}

	public void SetShouldUpdateRotation(bool updateRotation) {
		shouldUpdateRotation=updateRotation;
		if(updateRotation) {
			// Syncs the stored angle to the current facing so turning resumes from there.
			AbsorbCurrentAngle();
		}
	}

	public bool GetShouldUpdateRotation() {
		return shouldUpdateRotation;
	}

	public void SetDirection(Quaternion d) {
		lastInput=d*Vector3.forward;
		UpdateRotation(1, lastInput, 180);
	}
	public void ReleasedArrow() {
		freezeTimer=0.2f;
	}

	public void SetSlipVelocity(Vector3 v) {
		slipVelocity=v;
	}

	public void SetSlipFactor(float slip) {
		slipFactor=slip;
	}

	public virtual float GetSlipFactor() {
		return slipFactor;
	}

	public virtual Vector3 GetSlipVelocity() {
		return slipVelocity;
	}

	protected float getMaxSpeed() {
		float targetSpeed=maxSpeed;
		if(EnchantController.instance) {
			targetSpeed=EnchantController.instance.MovementSpeedModifier(maxSpeed);
		}
    	// A maxSpeed of 2, no enchant controller, a player multiplier of 1.5 and an inventory
    	// modifier of 1 give a cap of 3.
    	return targetSpeed*PlayerGlobal.instance.speedMultiplier*Inventory.GetSpeedModifier();
    }
}
