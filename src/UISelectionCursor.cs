/*
 * Places two cursor arrows either side of the highlighted UI object. Update moves the root onto
 * the object and eases each arrow toward its target offset, using unscaled time so it keeps moving
 * while time is scaled. Unselected, the arrows bob outward on a sine wave; once selected, the bob
 * fades and the arrows draw inward by a quarter of width. ForceHighlight places them at once
 * instead of easing.
 */
using UnityEngine;

public class UISelectionCursor : MonoBehaviour {
	public RectTransform leftCursor;
	public RectTransform rightCursor;

	public float speed = 1;
	public float width;
	public bool fixedWidth;

	UIObject selectedObject;
	float selectionOffset;
	bool selected;

	float sineSpeed = 3;
	float sineDist = 10;
	float sineValue;

	void OnEnable()
	{
		clear();
	}

	void clear()
	{
		selected = false;
		selectionOffset = 0;
	}

	public void Highlight(UIObject target)
	{
		selectedObject = target;
	}

	public void ForceHighlight(UIObject target)
	{
		Highlight(target);
		leftCursor.anchoredPosition = getLeftTargetPos();
		rightCursor.anchoredPosition = getRightTargetPos();
	}

	void Update()
	{

		if (selected)
		{
			// Eases toward width times 0.25, which the target formulas subtract, pulling the
			// arrows inward.
			selectionOffset = Mathf.Lerp(selectionOffset, width * 0.25f, Time.unscaledDeltaTime * speed);
			sineValue = Mathf.Lerp(sineValue, 0, Time.unscaledDeltaTime * speed);
		}
		else
		{
			sineValue += Time.unscaledDeltaTime * sineSpeed;
			selectionOffset = Mathf.Lerp(selectionOffset, 0, Time.unscaledDeltaTime * speed);
		}

		// Keeps the phase within one cycle so the float does not grow without bound.
		if (sineValue > Mathf.PI * 2)
		{
			sineValue -= Mathf.PI * 2;
		}

		if (selectedObject)
		{
			transform.position = selectedObject.transform.position;
		}

		leftCursor.anchoredPosition = Vector3.Lerp(leftCursor.anchoredPosition, getLeftTargetPos(), Time.unscaledDeltaTime * speed);
		rightCursor.anchoredPosition = Vector3.Lerp(rightCursor.anchoredPosition, getRightTargetPos(), Time.unscaledDeltaTime * speed);
	}

	public void OptionSelected()
	{
		selected = true;
	}

	public void OptionDeSelected()
	{
		selected = false;
	}

	Vector3 p;
	Vector3 getLeftTargetPos()
	{

		if (selectedObject)
		{
			p = Vector3.zero;
			if (fixedWidth)
			{
				// With width 20, no offset and a sine of 0, the left target is x = -(20 + 10) =
				// -30.
				p.x -= width - selectionOffset + ((Mathf.Sin(sineValue) + 1) * sineDist);
			}
			else
			{
				// Adds the object's own GetWidth, so the arrows clear objects of different sizes.
				p.x -= selectedObject.GetWidth() + width - selectionOffset + ((Mathf.Sin(sineValue) + 1) * sineDist);
			}
			return p;
		}
		// With nothing highlighted, returning the current position keeps the Lerp still.
		return leftCursor.anchoredPosition;		
	}

	Vector3 getRightTargetPos()
	{
		if (selectedObject)
		{
			p = Vector3.zero;
			if (fixedWidth)
			{
				p.x += width - selectionOffset + ((Mathf.Sin(sineValue) + 1) * sineDist);
			}
			else
			{
				p.x += selectedObject.GetWidth() + width - selectionOffset + ((Mathf.Sin(sineValue) + 1) * sineDist);
			}
			return p;
		}
		return rightCursor.anchoredPosition;		
	}
}
