using UnityEngine;

public class AbsorbSoul : MonoBehaviour {

	public void Eject(Vector3 initialVelocity)
	{
	}
	
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
