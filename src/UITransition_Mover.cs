/*
 * Slides each RectTransform between its laid-out position and its paired offscreen position as the
 * base transition's percent changes, and fades a background image's alpha with the same value.
 * init records the positions once, and ForceReInit records them again. Awake applies the open
 * state for the current percent immediately.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITransition_Mover : UITransition {
	public RectTransform[] objectToMove;
	public RectTransform[] offScreenPos;

	Vector3[] startPos;
	Vector3[] endPos;

	public Image bgImg;

	Color bgColor = Color.white;

	bool initialised;

	protected override void Start () {
		base.Start ();
	}

	void Awake()
	{
		init();
		updateOpenTransition();
	}

	public void ForceReInit()
	{		
		initialised = false;
		init();
	}

	protected override void init()
	{
		if (!initialised)
		{
			initialised = true;

			// Sized to objectToMove, and offScreenPos is read by the same index.
			startPos = new Vector3[objectToMove.Length];
			endPos = new Vector3[objectToMove.Length];

			for (int i = 0; i < objectToMove.Length; i++)
			{
				if (objectToMove[i])
				{
					Debug.Log("Get Start Pos: " + objectToMove[i].gameObject.name + " " + startPos[i]);
					startPos[i] = objectToMove[i].anchoredPosition;
					endPos[i] = offScreenPos[i].anchoredPosition;
				}
			}		
		}
	}

	protected override void updateCloseTransition()
	{
		Debug.Log("CLOSE");
		base.updateCloseTransition();

		for (int i = 0; i < objectToMove.Length; i++)
		{
			if (objectToMove[i])
			{
				// A percent of 1 gives the laid-out position, and 0 gives the offscreen one.
				objectToMove[i].anchoredPosition = Vector3.Lerp(endPos[i], startPos[i], closeCurve.Evaluate(percent));
			}
		}

		bgColor.a = percent;
		if (bgImg) { 
			bgImg.color = bgColor;
			if (percent <= 0)
			{
				// The image turns off at 0 percent, and updateOpenTransition turns it back on
				// above 0.
				bgImg.enabled = false;
			}
		}
	}

	protected override void updateOpenTransition()
	{		
		base.updateOpenTransition();

		for (int i = 0; i < objectToMove.Length; i++)
		{	
			// Reads the offscreen transform live, not the cached endPos.
			objectToMove[i].anchoredPosition = Vector3.Lerp(offScreenPos[i].anchoredPosition, startPos[i], openCurve.Evaluate(percent));
		}

		bgColor.a = percent;
		if (bgImg) 
		{ 
			bgImg.color = bgColor; 
			if (percent > 0f)
			{
				bgImg.enabled = true;
			}
		}
	}
}
