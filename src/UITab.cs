/*
 * Tab button that, when clicked, tells its UIMenuController to switch to it unless Buttons is
 * listening for a key bind. It tints its image white when highlighted and faded grey when not.
 * Update eases the scale between 0.75 and 1 as the highlighter shows or hides.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITab : UIButton
{
	public UIMenuController menu;
	Color highLightColor = Color.white, lowLightColor = new Color(0.7f, 0.7f, 0.7f, 0.5f);
	Image img;
	float selectScale = 0;

	protected override void Start()
	{
		base.Start();
		img = GetComponent<Image>();
	}

	public void Clicked()
	{
		if (Buttons.IsListeningForBind())
		{
			return;
		}

		if (menu)
		{
			menu.SetTab(this);
		}
		Highlight();
	}

	public override void Highlight()
	{
		base.Highlight();
		if (img)
		{
			img.color = highLightColor;
		}
	}

	public override void DeHighlight()
	{
		base.DeHighlight();
		if (img)
		{
			img.color = lowLightColor;
		}
	}

	protected override void Update()
	{
		base.Update();

		if (highlighter.activeInHierarchy)
		{
			if (selectScale < 1)
			{
				// Growing eases toward 1 and is clamped there. For example, at 60 frames per
				// second each frame covers about a sixth of the remaining gap.
				selectScale = Mathf.Lerp(selectScale, 1, Time.unscaledDeltaTime / 0.1f);
			}

			if (selectScale > 1)
			{
				selectScale = 1;
			}
		}
		else
		{
			if (selectScale > 0)
			{
				// Shrinking is linear and takes 0.15 seconds from full size to 0.
				selectScale -= Time.unscaledDeltaTime / 0.15f;
			}

			if (selectScale < 0)
			{
				selectScale = 0;
			}
		}

		transform.localScale = Vector3.one * (0.75f + selectScale * 0.25f);
	}
}
