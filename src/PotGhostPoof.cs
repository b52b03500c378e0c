/*
 * Plays a one-shot rise and fade. Over maxTime seconds the object climbs maxDist units while its
 * alpha and uniform scale follow their curves, and it destroys itself at the end.
 */
using UnityEngine;

public class PotGhostPoof : MonoBehaviour
{
	public float maxDist = 3f;
	public float maxTime;
	public AnimationCurve curve;
	public AnimationCurve alphaCurve;
	public AnimationCurve scaleCurve;

	Color color;
	MeshRenderer mesh;

	float tween;
	Vector3 startPos;
	Vector3 scale;

	void Start ()
	{
		mesh = GetComponent<MeshRenderer> ();
		color = Color.black;
		color.a = 1f;
		startPos = transform.position;
	}

	void Update ()
	{
		if (tween < 1f) {
			// tween runs from 0 to 1; with maxTime 0.5 it gains 2 per second.
			tween += Time.deltaTime / maxTime;

			transform.position = Vector3.Lerp (startPos, startPos + Vector3.up * maxDist, curve.Evaluate (tween));
			color.a = alphaCurve.Evaluate (tween);
			mesh.material.SetColor ("_Color", color);
			// scale starts at zero, and all three axes are set every frame.
			scale.x = scale.y = scale.z = scaleCurve.Evaluate(tween);
			transform.localScale = scale;

			if (tween >= 1f) {
				Destroy (gameObject);
			}
		}
	}
}
