/*
 * Drives a keyhole dissolve from the transitionKeyhole field. Once CanDarken is called, the same
 * value also fades ambient light to black and floor alpha toward 0.15. Darken jumps straight to
 * the end state, and Reset restores the ambient light captured at start or at CanDarken.
 */
using UnityEngine;

public class LodFightRoomControl : MonoBehaviour {

	public Renderer[] floors;
	public Renderer keyholeMesh;

	public float transitionKeyhole;
	public AnimationCurve transCurve;
	
	private Color startAmbience;
	private float startFloorAlpha;
	
	private MaterialPropertyBlock _props;

	private bool canDarken;
	
	// Use this for initialization
	void Start () {
		_props = new MaterialPropertyBlock();
		startAmbience = RenderSettings.ambientLight;
		startFloorAlpha = 0.5f;
	}
	
	// Update is called once per frame
	void Update () {
		// Nothing updates while the keyhole is inactive, so lighting holds its last value.
		if(keyholeMesh.gameObject.activeInHierarchy)
		{
			keyholeMesh.material.SetFloat("_Dissolve", transCurve.Evaluate(transitionKeyhole));

			if(canDarken)
			{
				updateLighting();
			}
		}
	}

	public void CanDarken()
	{
		canDarken = true;
		startAmbience = RenderSettings.ambientLight;
		startFloorAlpha = 0.5f;
	}

	void updateLighting()
	{
		RenderSettings.ambientLight = Color.Lerp(startAmbience, Color.black, transitionKeyhole);
		
		for(int i = 0; i < floors.Length; i ++)
		{
			if(floors[i])
			{
				// Example: at transition 0.5, floors sit at alpha 0.325, halfway from 0.5 to 0.15.
				floors[i].material.SetFloat("_MainAlpha", Mathf.Lerp(startFloorAlpha, 0.15f, transitionKeyhole));
			}
		}
	}

	public void Darken()
	{
		RenderSettings.ambientLight = Color.black;
		
		for(int i = 0; i < floors.Length; i ++)
		{
			if(floors[i])
			{
				floors[i].material.SetFloat("_MainAlpha", 0.15f);
			}
		}
	}

	public void Reset()
	{
		RenderSettings.ambientLight = startAmbience;
	}
}
