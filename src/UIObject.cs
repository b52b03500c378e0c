/*
 * Base for menu elements. It holds the focus state, turns input into overridable direction, click,
 * back and menu-tab events, and opens or closes itself through an optional UITransition. Focus
 * changes through GainFocus and LoseFocus, which can also show or hide the object. FixedUpdate
 * handles input only while the object has focus. Update calls FixedUpdate when time is stopped, so
 * menus keep responding while the game is paused.
 */
using UnityEngine;
using TMPro;

public class UIObject : MonoBehaviour
{
	protected static Color highlightColor = new Color(1f, 1f, 1f, 1f), nonHighlightColor = new Color(0.65f, 0.65f, 0.65f, 1f);
	protected UIMenuController control;
	public TMP_Text itemInfoTextArea;
    public TMP_Text itemNameTextArea;
	private bool hasControl;
	protected bool initialised;
	/// <summary>
	/// buttonDown debounces click and direction input inside FixedUpdate. bDown is a separate flag,
	/// read and written only through IsButtonDown and SetButtonDown.
	/// </summary>
	bool buttonDown;
	bool bDown;

	protected virtual void Start()
	{
		// Gives this object's text areas to every UIObject in its children, and
		// GetComponentsInChildren includes this object itself.
		if (itemInfoTextArea)
		{
			UIObject[] allChildren = GetComponentsInChildren<UIObject>();
			for (int i = 0; i < allChildren.Length; i++)
			{
				allChildren[i].itemInfoTextArea = itemInfoTextArea;
                allChildren[i].itemNameTextArea = itemNameTextArea;
            }

		}
	}

	public virtual float GetWidth()
	{
		return 10;
	}

	private void OnEnable()
	{
		UITransition trans = GetComponent<UITransition>();
		if (trans)
		{
			trans.Open();
		}
	}

	public UIMenuController GetController()
	{
		return control;
	}

	protected virtual void gainFocus()
	{
		Debug.Log("!!!!!!!!!!!!!!!!!!!!!!!! Menu: " + base.name + " gained focus");
		this.hasControl = true;
	}

	protected virtual void loseFocus()
	{

		Debug.Log("LOSE FOCUS: " + base.name);
		this.hasControl = false;
	}

	public virtual void LoseFocus(bool changeActiveState = true)
	{
		Debug.Log("Lose focus" + base.name);
		
		loseFocus();
		// Without a UITransition the object is deactivated at once; with one, the transition's
		// Close receives this object.
		if (changeActiveState)
		{
			UITransition trans = GetComponent<UITransition>();
			if (trans)
			{
				trans.Close(this);
			}
			else
			{
				base.gameObject.SetActive(false);
			}
		}
	}

	public virtual void FinishedTransition()
	{

	}

	public void GainFocus(bool changeActiveState = true)
	{
		gainFocus();
		if (changeActiveState)
		{
			UITransition trans = GetComponent<UITransition>();
			if (trans)
			{
				trans.Open();
			}
			else
			{
				base.gameObject.SetActive(true);
			}
		}
	}

	public bool HasControl()
    {
		return hasControl;
    }

	public virtual void Init(UIMenuController c = null)
	{
		// Only the first Init stores the controller, and later calls are ignored even with a
		// different controller.
		if (!initialised)
		{
			initialised = true;
			control = c;
		}
	}

	protected virtual void Update()
	{
		// FixedUpdate does not run at time scale 0, so input is polled from Update instead.
		if (Time.timeScale <= 0)
		{
			this.FixedUpdate();
		}
	}

	protected virtual void FixedUpdate()
	{
		if (hasControl)
		{
			Vector2 axis = Buttons.Axis();

			// Checks run in priority order, and only one event fires per step. Click and
			// directions fire once, then wait for a step with none of the checked inputs to reset
			// buttonDown; menu left, menu right and back fire on every step they are tapped. A
			// stick tilt beyond 0.8 counts as a direction.
			if (Buttons.TappedExcludeMouse("MenuLeft"))
			{
				Debug.Log("Menu left");
				onMenuLeftEvent();
			}
			else if (Buttons.TappedExcludeMouse("MenuRight"))
			{
				onMenuRightEvent();
			}
			else if (Buttons.TappedExcludeMouse("Dodge") || Buttons.TappedExcludeMouse("Action"))
			{
				if (!buttonDown)
				{
					buttonDown = true;
					onClickEvent();
				}
			}
			else if (Buttons.TappedExcludeMouse("Shoot"))
			{
				onBackEvent();
			}
			else if (axis.y > 0.8f || Buttons.TappedExcludeMouse("M_Up"))
			{
				if (!buttonDown)
				{
					buttonDown = true;
					onUpEvent();
					Debug.Log("UP");
				}
			}
			else if (axis.y < -0.8f || Buttons.TappedExcludeMouse("M_Down"))
			{
				if (!buttonDown)
				{
					buttonDown = true;
					onDownEvent();
					Debug.Log("DOWN");
				}
			}
			else if (axis.x < -0.8f || Buttons.TappedExcludeMouse("M_Left"))
			{
				if (!buttonDown)
				{
					buttonDown = true;
					onLeftEvent();
					Debug.Log("LEFT");
				}
			}
			else if (axis.x > 0.8f || Buttons.TappedExcludeMouse("M_Right"))
			{
				if (!buttonDown)
				{
					buttonDown = true;
					onRightEvent();
					Debug.Log("RIGHT");
				}
			}
			else
			{
				buttonDown = false;
			}
		}
	}

	protected virtual void onUpEvent()
	{

	}

	protected virtual void onDownEvent()
	{

	}

	protected virtual void onLeftEvent()
	{

	}

	protected virtual void onRightEvent()
	{

	}

	protected virtual void onMenuLeftEvent()
	{

	}

	protected virtual void onMenuRightEvent()
	{

	}

	protected virtual void onClickEvent()
	{

	}

	protected virtual void onBackEvent()
	{

	}

	public virtual void GotClicked(UIButton button)
	{

	}

	public virtual void ClearLockSelection(UIButton button)
	{
		
	}

	/// <summary>
	/// Right and Left let outside callers trigger the same handlers that input does.
	/// </summary>
	public virtual void Right()
	{
		onRightEvent();
	}

	public virtual void Left()
    {
		onLeftEvent();
    }

	public virtual void Action()
    {
		
    }

	public bool IsButtonDown()
	{
		return bDown;
	}

	public void SetButtonDown(bool value)
	{
		bDown = value;
	}
}
