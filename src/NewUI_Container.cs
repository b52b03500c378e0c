using UnityEngine;
using UnityEngine.UI;

public class NewUI_Container : NewUI_Object {

	/// <summary>
	/// Called from the "UI_Active" event on UI_Container.
	/// </summary>
	public void OnBecomeActive(){}
	
	/// <summary>
	/// Called from the "UI_Active" event on UI_Container.
	/// </summary>
	public void OnBecomeInactive(){}

}
