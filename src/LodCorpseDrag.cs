/*
 * Each StartStep call gives tween a burst of speed that friction wears down in FixedUpdate, and
 * Update poses every mover between its matching start and end transforms by tween, which is never
 * reset.
 */
using UnityEngine;

public class LodCorpseDrag : MonoBehaviour {

	public GameObject startObj;
	public GameObject endObj;
	public Transform[] start;
	public Transform[] end;
	public Transform[] mover;
	private float tween;
	private float accel;
	public float stepPower;
	public float friction;
	
	private bool didInit;
	
	void Start () {
		
	}
	
	void FixedUpdate()
	{
		// Runs only once, on the first physics tick after tween passes 0.05, to darken the ambient
		// light and camera background.
		if(tween > 0.05f && !didInit)
		{
			didInit = true;
			RenderSettings.ambientLight = new Color(0.4f, 0.4f, 0.4f, 1f);
			PlayerGlobal.GetCamera().backgroundColor = new Color(0.15f, 0.15f, 0.15f, 1f);
		}
		
		if(accel > 0)
		{
			tween += Time.fixedDeltaTime * accel;
			accel -= Time.fixedDeltaTime * friction;
		}
		
		Debug.Log("tween: " + tween);
	}
	
	public void StartStep()
	{
		accel = stepPower;
	}
	
	// Update is called once per frame
	void Update () {
		for (int i = 0; i < mover.Length; i++) {
			// start and end are read at the same index as mover, so both need at least as many
			// entries; Lerp clamps tween above 1 to the end pose.
			mover[i].localPosition = Vector3.Lerp(start[i].localPosition, end[i].localPosition, tween);
			mover[i].localRotation = Quaternion.Lerp(start[i].localRotation, end[i].localRotation, tween);
		}
	}
}
