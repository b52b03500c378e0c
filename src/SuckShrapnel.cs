/*
 * Debris that, after StartSuck, flies from its position to a target transform over 0.3 to 0.6 s. A
 * height curve lifts it and a suck curve paces it. It shrinks toward half scale and destroys
 * itself on arrival.
 */
using UnityEngine;

public class SuckShrapnel : MonoBehaviour {

	public bool shrink;
	AnimationCurve heightCurve;
	AnimationCurve suckCurve;
	/// <summary>
	/// Starting at 99 keeps the suck motion inactive until StartSuck is called.
	/// </summary>
	float moveTween = 99f;
	float maxTime = 0.6f;
	Vector3 ripPos;
	Transform suckTransform;
	float liftHeight;

	public void StartSuck(Transform target, AnimationCurve hc, float h, AnimationCurve sc){
		suckTransform = target;
		moveTween = 0f;
		heightCurve = hc;
		ripPos = transform.position;
		// The lift height falls between h and 2h.
		liftHeight = h + Random.Range (0f, h);
		suckCurve = sc;
		maxTime = 0.3f + Random.Range (0f, 0.3f);
	}

	float scale = 1f;

	void Update(){
		if (moveTween < 1f) {
			moveTween += Time.deltaTime / maxTime;
			if (moveTween >= 1f) {
				Destroy (gameObject);
			}
			Vector3 diff = suckTransform.position - ripPos;
			diff.y += heightCurve.Evaluate (moveTween) * liftHeight;
			transform.up = Vector3.Lerp (transform.up, diff.normalized, Time.deltaTime * 5f);
			transform.position = ripPos + diff * suckCurve.Evaluate (moveTween);
			transform.localScale = Vector3.one * (0.5f + (1f-moveTween)*0.5f);
		} else {
			// Reached only before StartSuck. A piece with shrink set loses 0.5 scale per second
			// and is destroyed after 2 s.
			if (shrink) {
				scale -= Time.deltaTime / 2f;
				transform.localScale = Vector3.one * scale;
				if (scale <= 0f) {
					Destroy (gameObject);
				}
			}
		}
	}	

}
