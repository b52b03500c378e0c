/*
 * Each frame sets the mesh's _Dissolve value, mapping tween through curve and then between
 * startDissolve and endDissolve.
 */
using UnityEngine;

public class TruthPreEye : MonoBehaviour {

	public SkinnedMeshRenderer mesh;
	MaterialPropertyBlock _props;
	
	public float startDissolve;
	public float endDissolve;
	public float tween;
	
	public AnimationCurve curve;
	
	void Start () {
		_props = new MaterialPropertyBlock();
	}
	
	// Update is called once per frame
	void Update () {
		// Reads the current block first so other per-renderer values are kept on write.
		mesh.GetPropertyBlock(_props);
		
		Debug.Log("Set Dissolve: " + Mathf.Lerp(startDissolve, endDissolve, curve.Evaluate(tween)));
		_props.SetFloat("_Dissolve", Mathf.Lerp(startDissolve, endDissolve, curve.Evaluate(tween)));
		
		mesh.SetPropertyBlock(_props);
	}

}
