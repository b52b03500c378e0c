/*
 * Adds a component with public GainFocus and LoseFocus methods that other scripts can call.
 */
using UnityEngine;

public class CameraPath : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void GainFocus()
    {

    }

    public void LoseFocus()
    {

    }
}
