/*
 * While active, pushes distance and focal length into the post-processing DoF override every
 * LateUpdate.
 */
using UnityEngine;

public class DofAnimator : MonoBehaviour
{

	public float distance;
	public float focalLength;
	
	public bool active;

	private void LateUpdate()
	{
		if(active)
		{
			PostprocessingControl.instance.OverrideDofValues(distance, focalLength);
		}
	}
}
