/*
 * Runs a sewer grate that the player enters and leaves. EnterSewer spins the grate over spinTime,
 * makes its collider a trigger and shows the sewer renderers, whose shader radius grows around the
 * player and pulses. Trigger leads to ExitSewer, which hides the renderers, pauses input, then
 * spins the grate while moving the player onto it, and makes the collider solid and restores input
 * once the spin ends. All grates share a static list and a current grate, so entering or leaving
 * one updates the others. The spanId key is written to the save only once.
 */
using UnityEngine;
using System.Collections.Generic;

public class SewerControl : ButtonTarget
{
	private MeshRenderer[] mRend;
	public string spanId;

	public Transform grate;
	
	/// <summary>
	/// Grows toward maxVisualRadius while inside. Outside, it shrinks toward -0.5, so it falls
	/// below zero in finite time and the shrinking stops.
	/// </summary>
	private float radius;
	private bool inside;

	private float sine;
	public float pulseSpeed;
	public float pulseStrength;

	public bool moveCamera;
	public Vector3 cameraRotation;

	public GameObject sewerRoot;

	public AnimationCurve spin;
	public AnimationCurve playerExit;
	const float spinTime = 1.5f;
	const float exitSpinTime = 0.5f;
	/// <summary>
	/// A value of 1 means idle; setting it to 0 starts the spin, which advances by deltaTime
	/// divided by its duration.
	/// </summary>
	float rotateTween = 1.0f;
	float exitRotateTween = 1.0f;
	public float rotateMax = 360;
	public float exitRotateMax;

	Vector3 startExitPos;

	private float delay = 0;

	BoxCollider enterCollider;
	private bool hasBeenSpan = false;

	public float maxVisualRadius = 9;

	void Start() {
		mRend = sewerRoot.GetComponentsInChildren<MeshRenderer>();
		enterCollider = GetComponent<BoxCollider>();
		for(int i = 0; i < mRend.Length; i++) {
			mRend[i].enabled = false;
		}
		// Restores hasBeenSpan from the save so setHasBeenSpan does not write the key again.
		if(GameSave.GetSaveData().IsKeyUnlocked(spanId)) {
			setHasBeenSpan();
		}
	}

	void Update() {
		if(inside) {
			// Every grate marked inside updates its materials, but only the grate that was entered
			// has its renderers enabled.
			if(currentSewerControl) {
				if(delay <= 0) {
					sine += Time.deltaTime * pulseSpeed;
					if(radius < maxVisualRadius) {
						// Closes about 3·deltaTime of the gap each frame. At 60 fps from 0, the
						// first step is 9·0.05 = 0.45.
						radius = Mathf.Lerp(radius, maxVisualRadius, Time.deltaTime * 3.0f);
					}
				} else {
					delay -= Time.deltaTime;
				}
				for(int i = 0; i < mRend.Length; i++) {
					mRend[i].material.SetVector("_SourcePoint", PlayerGlobal.instance.transform.position);
					// The effective radius swings by ±pulseStrength around radius as sine
					// advances.
					mRend[i].material.SetFloat("_Radius", radius + Mathf.Sin(sine) * pulseStrength);
				}
			}
		} else {
			if(radius > 0) {
				radius = Mathf.Lerp(radius, -0.5f, Time.deltaTime);
				for(int i = 0; i < mRend.Length; i++) {
					mRend[i].material.SetFloat("_Radius", radius);
				}
			}
		}

		if(rotateTween < 1.0f) {
			rotateTween += Time.deltaTime / spinTime;
			grate.localRotation = Quaternion.Euler(spin.Evaluate(rotateTween) * rotateMax, 0, 0);
		}
		if(exitRotateTween < 1.0f) {
			exitRotateTween += Time.deltaTime / exitSpinTime;
			// The exit spin also reads the spin curve, scaled by exitRotateMax.
			grate.localRotation = Quaternion.Euler(spin.Evaluate(exitRotateTween) * exitRotateMax, 0, 0);
			
			if(exitRotateTween >= 1.0f) {
				enterCollider.isTrigger = false;
				PlayerGlobal.instance.UnPauseInput();
			}
			Debug.Log("Sewer: " + startExitPos + " " + transform.position + " tween: " + playerExit.Evaluate(exitRotateTween));
			// Moves the player from where they stood at exit to 0.1 above the grate origin, along
			// the playerExit curve.
			PlayerGlobal.instance.SetPosition(Vector3.Lerp(startExitPos, transform.position + Vector3.up * 0.1f, playerExit.Evaluate(exitRotateTween)), true, false);
		}
	}

	public void EnterSewer() {
		Debug.Log("ENTER SEWER");
		SoundEngine.Event("SewerGrateEnter", gameObject);
        rotateTween = 0.0f;
        // As a trigger, the grate collider no longer blocks the player.
        enterCollider.isTrigger = true;
		inside = true;
		for(int i = 0; i < mRend.Length; i++) {
			mRend[i].enabled = true;
		}
		if(moveCamera) {
			CameraRotationControl.instance.RotateTo(cameraRotation, 2f);
		}
		// Holds the radius and pulse still for 0.1 s before the glow starts to grow.
		delay = 0.1f;
		setHasBeenSpan();
		// Makes this grate current and marks every registered grate as inside, this one included.
		DidEnterSewer(this);
		JeffersonBackpack.Sewer();
	}

	void setHasBeenSpan() {
		if(!hasBeenSpan) {
			hasBeenSpan = true;
			GameSave.GetSaveData().SetKeyState(spanId, true, false);
        }
    }

	public void ExitSewer() {
        exitRotateTween = 0.0f;
		startExitPos = PlayerGlobal.instance.transform.position;
		SoundEngine.Event("SewerGrateExit", gameObject);
		for(int i = 0; i < mRend.Length; i++) {
			mRend[i].enabled = false;
		}
		if(moveCamera) {
			CameraRotationControl.instance.Reset(1.0f);
		}
		DidExitSewer(this);
		// Input stays paused until the exit spin reaches 1 in Update.
		PlayerGlobal.instance.PauseInput();
	}

	public override void Trigger() {
		base.Trigger();
		Reset();
		ExitSewer();
	}

	void Awake() {
		sewerList.Add(this);
	}

	void OnDestroy() {
		sewerList.Remove(this);
		if(currentSewerControl == this) {
			currentSewerControl = null;
		}
	}

	static List<SewerControl> sewerList = new List<SewerControl>(); 

	static void DidEnterSewer(SewerControl sc) {
		currentSewerControl = sc;
		for(int i = 0; i < sewerList.Count; i++) {
			sewerList[i].enterElsewhere();
		}
    }

	/// <summary>
	/// This grate becomes current, and every other grate returns to idle tweens, a solid collider
	/// and not inside.
	/// </summary>
	static void DidExitSewer(SewerControl sc) {
		currentSewerControl = sc;
		for(int i = 0; i < sewerList.Count; i++) {
			sewerList[i].exitElsewhere();
		}
	}
	void exitElsewhere() {
		if(this != currentSewerControl) {
			rotateTween = exitRotateTween = 1.0f;
			enterCollider.isTrigger = false;
			inside = false;
        }
	}
	void enterElsewhere() {
		inside = true;
	}

	private static SewerControl currentSewerControl;
}
