/*
 * Coordinates every RedeemerPart child. SeparateAndAim disables the Animator and detaches the
 * parts. RevertToNormal starts each part's ease back. Update calls Rejoin once all parts report
 * reverted, which reattaches them, re-enables the Animator and plays "LaserStop". TrackPlayer aims
 * bodyPart at the laser's target point.
 */
using UnityEngine;

public class RedeemerPartControl : MonoBehaviour
{
	public Transform targetRoot1;
	public RedeemerPart bodyPart;

	public RedeemerLaser theLaser;

	private RedeemerPart[] partList;
	private Vector3 startPoint;
	private Vector3 targetPoint;

	private Animator animationController;
	private bool splitAim;
	private bool reverting = false;

	// Start is called before the first frame update
	void Start()
	{
		partList = GetComponentsInChildren<RedeemerPart>();
		animationController = GetComponent<Animator>();
	}

	/** aim all parts! */
	public void SeparateAndAim()
	{
		if (!splitAim)
		{
			splitAim = true;
			// Disabled first so animation stops driving the transforms the parts now set
			// themselves.
			animationController.enabled = false;
			for (int i = 0; i < partList.Length; i++)
			{
				partList[i].SeparateAim();
			}
		}
	}

	/** enable the rejoin flag on all */
	public void Rejoin()
	{
		Debug.Log("REJOIN ALL");
		for (int i = 0; i < partList.Length; i++)
		{
			partList[i].RejoinSplit();
		}
		splitAim = false;

		animationController.enabled = true;
		animationController.Play("LaserStop");
	}

	void Update()
	{
		// The reverting flag makes Rejoin run once per RevertToNormal call.
		if (reverting && AllReverted())
		{
			reverting = false;
			Rejoin();
		}
	}

	private bool allJoined()
	{
		for (int i = 0; i < partList.Length; i++)
		{
			if (partList[i].IsSeparate())
			{
				return false;
			}
		}
		return true;
	}

	public void RevertToNormal()
	{
		if (!reverting)
		{
			reverting = true;
			for (int i = 0; i < partList.Length; i++)
			{
				partList[i].RevertToNormal();
			}
		}
	}

	public bool AllReverted()
	{
		for (int i = 0; i < partList.Length; i++)
		{
			if (!partList[i].IsReverted())
			{
				return false;
			}
		}
		return true;
	}

	/** just track the player! */
	public void TrackPlayer()
	{
		bodyPart.LookAt(theLaser.GetTargetPosition());
	}
}
