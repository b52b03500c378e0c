/*
 * Pulses the renderer's _Glow in a loop, sweeping the curve once every maxTime seconds on top of a
 * base of 1.
 */
using UnityEngine;

public class PotGlow : MonoBehaviour
{
	public float maxTime;
	public float maxGlow;
	public AnimationCurve curve;

	float timer;

	MeshRenderer mRend;

	void Start ()
	{
		mRend = GetComponent<MeshRenderer> ();
	}

	void Update ()
	{
		timer += Time.deltaTime / maxTime;
		// Wraps back to the start and keeps the overshoot.
		if (timer > 1f) {
			timer -= 1f;
		}

		float val = curve.Evaluate (timer) * maxGlow;

		mRend.material.SetFloat ("_Glow", 1f + val);

	}
}
