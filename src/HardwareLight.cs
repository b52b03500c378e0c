/*
 * At startup, strips shadows or the whole Light based on platform flags, then disables itself
 * because it has no per-frame work.
 */
using UnityEngine;

public class HardwareLight : MonoBehaviour {
	Light theLight;
	void Awake(){
		theLight = this.GetComponent<Light>();
		//if any of these are triggered, we remove the light source
		if( cullShadowsOnLowEnd && isLowEndHardware() ){
			disableShadows();
		}
		if( cullShadowsOnXbox && isXbox() ){
			disableShadows();
		}
		if( cullLightOnXbox && isXbox()){
			disableLightSource();
		}
		if( cullLightOnLowEnd && isLowEndHardware() ){
			disableLightSource();
		}
		this.enabled = false;
	}

	public bool cullShadowsOnLowEnd;
	public bool cullShadowsOnXbox;
	public bool cullLightOnXbox;
	public bool cullLightOnSwitchSpecific;
	public bool cullLightOnLowEnd;

	/// <summary>
	/// Both checks return false, so no culling branch in Awake runs as shown.
	/// </summary>
	bool isXbox(){
		return false;
	}

	bool isLowEndHardware(){
    	return false;
	}

	void disableShadows(){
		if( theLight ){

			theLight.shadows = LightShadows.None;
		}
	}
	/// <summary>
	/// Removes the Light and any LightDistanceControl on the same object; theLight is set to null
	/// so a second call does nothing.
	/// </summary>
	void disableLightSource(){
		if( theLight ){
			theLight.enabled = false;
			LightDistanceControl ldc = theLight.gameObject.GetComponent<LightDistanceControl>();
			if(ldc){
				ldc.enabled = false;
				Object.Destroy(ldc);
			}
			Object.Destroy (theLight);
			theLight = null;
		}
	}
}
