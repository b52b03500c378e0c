/*
 * Inventory cell that shows one item, looked up by itemId, as a spinning preview that can be
 * magnified for inspection. checkItem runs on enable and through UpdateValues. It fetches the item
 * from Inventory.instance, shows or hides the icon and counter, and fills the shared info and name
 * text areas. While the cell is highlighted, Update spins the preview, or lets the stick steer it
 * once magnified, and updateMagnifier then places the rotator from the magnifier's state each
 * frame. A Dodge or Action tap in FixedUpdate, or Clicked, opens magnification, and focus moves
 * from masterMenu to the cell until the back event returns it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UICollectableCell : UIButton
{
	public UIObject masterMenu;
	public string itemId;
	public TMP_Text counter;
	public GameObject contentRenderer;
	/// <summary>
	/// The rotator is given this local position whenever it is neither magnified nor returning from
	/// magnification.
	/// </summary>
	Vector3 forceMagStartPos = new Vector3(0, 0, 1000);
	public Copy2DPos externalRenderer;
	Animator externalAnimator;
	RectTransform rotator;
	public bool rotateWhenSelected;
	public MagnifierUi3D magnifier;
	float angle;
	protected InventoryItem itemData;
	Image bgImage;
	public Sprite collectedBgImage;
	public GameObject[] disableOnActive;
	public bool dontUpdateText, dontUpdateTextOnActivation;
	bool hasItem;
	protected override void Awake()
	{
		base.Awake();
		if (contentRenderer)
		{
			rotator = contentRenderer.GetComponent<RectTransform>();
		}

		// The external renderer follows the rotator only when both exist, and its child Animator,
		// if any, receives the magnify flag.
		if (externalRenderer && rotator)
		{
			externalRenderer.SetTarget(rotator.transform);
			externalAnimator = externalRenderer.GetComponentInChildren<Animator>();
		}
	}

	protected override void Start()
	{
		base.Start();
		// Both text areas must be assigned, because they are dereferenced here without a check.
		itemInfoTextArea.isRightToLeftText = false;
		itemNameTextArea.isRightToLeftText = false;
		itemInfoTextArea.alignment = TextAlignmentOptions.BottomRight;
	}

	private void OnEnable()
	{
		checkItem();
	}

	void OnDisable()
	{
		if (externalRenderer)
		{
			externalRenderer.DoClose();
		}

		endMagnify();

		if (magnifier)
		{
			magnifier.ForceClosed();
		}

		// Resets the external renderer to unit scale only when a magnification has run and
		// updateMagnifier has not yet undone it.
		if (hasMagStart && rotator && didMag)
		{
			didMag = false;
			if (externalRenderer)
			{
				externalRenderer.transform.localScale = Vector3.one;
				externalRenderer.UpdateBlackout();
			}
		}
	}

	public void UpdateValues()
	{
		checkItem();
	}

	protected virtual void checkItem()
	{
		// Without an Inventory instance the cell is left as it was, text included.
		if (Inventory.instance)
		{
			itemData = Inventory.instance.GetItem(itemId);

			if (itemData != null)
			{
				setIconVisible(true);
				if (counter)
				{
					counter.text = itemData.stackCount.ToString();
				}
			}
			else
			{
				setIconVisible(false);
			}

			if (!dontUpdateTextOnActivation)
			{
				updateText();
			}
		}
	}

	protected void setIconVisible(bool value)
	{
		// hasItem gates magnification in both Clicked and FixedUpdate.
		hasItem = value;
		if (contentRenderer)
		{
			contentRenderer.SetActive(value);
		}
		if (externalRenderer)
		{
			externalRenderer.gameObject.SetActive(value);
		}

		// The collected background is applied only when the item is present. Hiding the icon
		// neither restores the earlier sprite nor re-enables the disableOnActive objects.
		bgImage = GetComponent<Image>();
		if (value && bgImage && collectedBgImage)
		{
			Debug.Log("Sprite: " + base.name);
			bgImage.sprite = collectedBgImage;
		}

		if (value)
		{
			for (int i = 0; i < disableOnActive.Length; i++)
			{
				disableOnActive[i].SetActive(false);
			}
		}
	}

	protected override void Update()
	{
		base.Update();
		if (highlighter.activeInHierarchy)
		{
			if (rotator && contentRenderer.activeInHierarchy && rotateWhenSelected)
			{
				if (didMag)
				{
					updateMagnifiedControl();
				}
				else
				{
					rotator.transform.localRotation = Quaternion.Euler(0, angle, 0);
					// Uses unscaled time so the spin continues while the game is paused, at 50
					// degrees per second in the negative direction.
					angle += Time.unscaledDeltaTime * -50;
				}

				// Refills the text if the info area was emptied while this cell is selected.
				if (itemInfoTextArea != null && itemInfoTextArea.text == "")
				{
					updateText();
				}
			}
		}
		else
		{
			dehighlighting();
		}

		updateMagnifier();
	}

	private void updateMagnifiedControl()
	{
		Vector2 stick = Buttons.Axis();

		// Stick input adds up to 200 degrees per second on each axis. The lerp at rate 10 per
		// second smooths the applied rotation, with x turning yaw and y turning inverted pitch.
		controlAngles += stick * 200 * Time.unscaledDeltaTime;

		lerpControlAngles.x = Mathf.LerpAngle(lerpControlAngles.x, controlAngles.x, Time.unscaledDeltaTime * 10);
		lerpControlAngles.y = Mathf.LerpAngle(lerpControlAngles.y, controlAngles.y, Time.unscaledDeltaTime * 10);
		rotator.transform.localRotation = Quaternion.Euler(-lerpControlAngles.y, lerpControlAngles.x, 0);
	}

	void resetRotation()
	{
		// Starts steering from the current spin angle so the first magnified frame does not jump,
		// with pitch reset to 0.
		controlAngles.x = angle;
		controlAngles.y = 0;
		lerpControlAngles = controlAngles;
	}

	Vector3 magPos, magStartPos;
	Vector2 controlAngles, lerpControlAngles;
	/// <summary>
	/// didMag stays true from magnify until the magnifier has closed and the rotator has been put
	/// back. isMagnified is true only between magnify and endMagnify. hasMagStart records that
	/// magStartPos was captured, and clickButton debounces taps.
	/// </summary>
	bool didMag, hasMagStart, clickButton, isMagnified;

	void updateMagnifier()
	{
		if (rotator != null && magnifier != null && rotateWhenSelected)
		{
			// There are three states. Magnified: the rotator tracks the magnifier at z 250.
			// Closing: z is blended between the start z and 250 by the curve tween, and once the
			// magnifier is shut the rotator snaps to magStartPos a single time. Otherwise: the
			// local position is forced to forceMagStartPos.
			if (isMagnified)
			{
				magPos = magnifier.GetCalcPos();
				magPos.z = 250;
				rotator.transform.position = magPos;

				if (externalRenderer)
				{
					// The scale grows with the curve tween; for example, a tween of 0.5 gives 1 +
					// 0.5 * 4 = 3 times unit scale.
					externalRenderer.transform.localScale = Vector3.one * (1 + magnifier.GetCurveTween() * 4);
				}
			}
			else if (didMag)
			{
				if (magnifier && magnifier.IsOpen())
				{
					magPos = magnifier.GetCalcPos();
					magPos.z = Mathf.Lerp(magStartPos.z, 250, magnifier.GetCurveTween());
					rotator.transform.position = magPos;

					if (externalRenderer)
					{
						externalRenderer.transform.localScale = Vector3.one * (1 + magnifier.GetCurveTween() * 4);
						externalRenderer.UpdateBlackout();
					}
				}
				else
				{
					if (didMag)
					{
						didMag = false;
						rotator.transform.position = magStartPos;

						if (externalRenderer)
						{
							externalRenderer.transform.localScale = Vector3.one;
							externalRenderer.UpdateBlackout();
						}
					}
				}
			}
			else
			{
				if (rotator)
				{
					rotator.transform.localPosition = forceMagStartPos;
				}
			}
		}
	}
	
	public override void Clicked()
	{
		// The first click on a highlighted cell that holds an item opens the magnifier and
		// returns. clickButton is cleared only in a FixedUpdate step where neither Dodge nor
		// Action is tapped; until then, clicks fall through to Highlight and notify masterMenu.
		if (highlighter.activeSelf && hasItem && !clickButton)
		{
			clickButton = true;
			if (!IsMagnified())
			{
				magnify();
				return;
			}
		}
		Highlight();
		if (masterMenu)
		{
			masterMenu.GotClicked(this);
		}
	}

	public override void Highlight()
	{
		base.Highlight();

		updateText();
	}

	protected virtual void updateText()
	{
		Debug.Log("Update info cell: " + base.name);
		if (itemInfoTextArea && !dontUpdateText)
		{
			// Text is filled only while the preview is shown and item data exists; otherwise both
			// areas are cleared. Each description line ends with a newline, while name lines are
			// joined without a separator.
			if (contentRenderer && contentRenderer.activeInHierarchy && itemData)
			{
				itemInfoTextArea.text = "";
				itemNameTextArea.text = "";
				string[] lines = DialogueManager.GetLines(itemData.GetItemDescription());
				if (lines != null && lines.Length > 0)
				{
					for (int i = 0; i < lines.Length; i++)
					{
						itemInfoTextArea.text += lines[i] + "\n";
					}
				}
				else
				{
					Debug.LogError("ERROR: cant find lines for id: " + itemData.GetItemDescription());
				}

				lines = DialogueManager.GetLines(itemData.GetItemName());
				if (lines != null && lines.Length > 0)
				{
					for (int i = 0; i < lines.Length; i++)
					{
						itemNameTextArea.text += lines[i];
					}
				}
			}
			else
			{
				itemInfoTextArea.text = "";
				itemNameTextArea.text = "";
			}
		}
	}

	public override void DeHighlight()
	{
		base.DeHighlight();

		endMagnify();
	}

	void dehighlighting()
	{
		// While not highlighted, the spin eases back to 0 at rate 10 per second, and resetRotation
		// keeps the steering angles aligned so the next magnification starts from this angle.
		angle = Mathf.LerpAngle(angle, 0, Time.unscaledDeltaTime * 10);

		if (rotator)
		{
			rotator.transform.localRotation = Quaternion.Euler(0, angle, 0);
			resetRotation();
		}
	}

	void endMagnify()
	{
		if (isMagnified)
		{
			SoundEngine.Event("TrinketClose", gameObject);
			isMagnified = false;
			magnifier.Close();
			if (externalAnimator)
			{
				externalAnimator.SetBool("magnify", false);
			}
		}
	}

	void magnify()
	{
		if (magnifier)
		{
			SoundEngine.Event("TrinketInspect", gameObject);
			// magStartPos is captured on the first magnification only and reused afterwards.
			if (!hasMagStart)
			{
				hasMagStart = true;
				magStartPos = rotator.position;
			}
			if (externalAnimator != null)
			{
				angle = 0;
			}

			resetRotation();
			didMag = true;

			magnifier.Scale(GetComponent<RectTransform>());

			isMagnified = true;

			// Takes input focus from masterMenu without deactivating it and gives focus to this
			// cell, so this cell's FixedUpdate handles the back input.
			masterMenu.LoseFocus(false);

			GainFocus(false);

			if (externalAnimator)
			{
				externalAnimator.SetBool("magnify", true);
			}
		}
	}

	protected override void onBackEvent()
	{
		base.onBackEvent();
		// Hands focus back to masterMenu, marks it with SetButtonDown(true), and closes the
		// magnifier.
		masterMenu.GainFocus(false);
		this.LoseFocus(false);
		masterMenu.SetButtonDown(true);
		endMagnify();
	}

	public bool IsMagnified()
	{
		return isMagnified;
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		// Runs on every physics step, and also from Update while the time scale is 0. A tap while
		// magnified goes to onBackEvent; clickButton blocks repeats until a step with neither
		// button tapped.
		if (highlighter.activeSelf && hasItem)
		{
			if (Buttons.Tapped("Dodge") || Buttons.Tapped("Action"))
			{
				if (!clickButton)
				{
					clickButton = true;
					if (!IsMagnified())
					{
						magnify();
						return;
					}
					else
					{
						onBackEvent();
					}
				}
			}
			else
			{
				clickButton = false;
			}
		}
	}

	public bool HasItem()
	{
		return hasItem;
	}
}
