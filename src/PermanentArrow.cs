/*
 * Keeps the world scale at 0.5, 0.5, 1, whatever the parents' scale is.
 */
using UnityEngine;


public class PermanentArrow : MonoBehaviour {
	private Vector3 baseScale;
	private Vector3 currentScale;
	void Start () {
		baseScale = new Vector3(0.5f,0.5f,1f);
		
	}
	
	// Update is called once per frame
	void Update () {
		// Resetting first makes lossyScale equal the parents' scale; a parent scale of 2 gives a
		// local scale of 0.25.
		transform.localScale = Vector3.one;

		currentScale.x = baseScale.x/transform.lossyScale.x;
		currentScale.y = baseScale.y/transform.lossyScale.y;
		currentScale.z = baseScale.z/transform.lossyScale.z;

		transform.localScale = currentScale;
	}
}
