/*
 * Repeatedly scales the object along scaleAdjust and fades out its _Alpha, waiting delay seconds
 * before each pulse. Over timePerPulse seconds, timer runs from 0 to 1 through curve, giving a
 * scale of 1 + curve(t)*maxScale*scaleAdjust on each axis and an alpha of 1 - curve(t).
 */
using UnityEngine;

public class Pulser : MonoBehaviour {
	public float timePerPulse = 1.0f;
	public Vector3 scaleAdjust;
	public float maxScale;
	public AnimationCurve curve;
	public float delay;

	private float timer;
	private float dTimer;
	private Vector3 vScale;
	private float scale;
	private float tween;
	private MaterialPropertyBlock _propBlock;
	private MeshRenderer mesh;

	void Start () {
		_propBlock = new MaterialPropertyBlock();
		mesh = GetComponent<MeshRenderer>();
	}
	
	// Update is called once per frame
	void Update () {
		if(dTimer < delay){
			dTimer += Time.deltaTime;
			return;
		}
		timer += Time.deltaTime / timePerPulse;
		tween = curve.Evaluate(timer);
		scale = tween * maxScale;
		vScale.x = 1.0f + scale * scaleAdjust.x;
		vScale.y = 1.0f + scale * scaleAdjust.y;
		vScale.z = 1.0f + scale * scaleAdjust.z;
		transform.localScale = vScale;

		updateAlpha(1.0f - tween);

		if(timer >= 1.0f){
			// Overshoot carries into the next wait. With delay 0.5 and timePerPulse 1, a pulse
			// ending at timer 1.03 with dTimer 0.52 leaves dTimer at -0.01, so the next gap is
			// about 0.51 seconds.
			dTimer -= delay + (timer - 1.0f);
			timer = 0;
			scale = 1.0f;
			vScale.x = vScale.z = vScale.y = scale;
			transform.localScale = vScale;

			updateAlpha(0.0f);
		}
	}

	private void updateAlpha(float a){
		mesh.GetPropertyBlock(_propBlock);
		_propBlock.SetFloat("_Alpha", a);
		mesh.SetPropertyBlock(_propBlock);
	}
}
