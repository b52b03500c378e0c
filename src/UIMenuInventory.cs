/*
 * Inventory menu whose selection moves over a fixed layout: three bossSouls buttons on top and the
 * hp and ap trackers below. Every selection change goes through GotClicked. GotClicked
 * de-highlights the old button, highlights the new one, and keeps the old one in prevButton. Up
 * and down use prevButton to return toward the column the selection came from.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIMenuInventory : UIMenu
{
	List<UIObject> objectList = new List<UIObject>();
	private UIButton oldObject;
	UIButton currentObject;
	public UIButton[] bossSouls;
	public UIButton hpTracker, apTracker;
	private UIButton prevButton;

	protected override void Start()
	{
		base.Start();

		// bossSouls needs at least three entries, because navigation indexes 0 to 2; the first
		// entry starts selected.
		prevButton = currentObject;
		currentObject = bossSouls[0];
		if (currentObject)
		{
			currentObject.Highlight();
		}
	}

	private void OnEnable()
	{
		populateContextData("ctxt_inventory");
		if (currentObject)
		{
			currentObject.Highlight();
		}
	}

	protected override void Update()
	{
		base.Update();
		
		// While paused, holding Shoot unpauses the game through the pause controller.
		if (Time.timeScale <= 0 && Buttons.Held("Shoot"))
		{
			UIMenuPauseController.instance.UnPause();
		}
	}

	public override void GotClicked(UIButton button)
	{
		prevButton = currentObject;
		if (currentObject)
		{
			currentObject.DeHighlight();
		}
		currentObject = button;
		if (currentObject)
		{
			currentObject.Highlight();
		}
		SoundEngine.Event("MenuNavigation", gameObject);
	}

	protected override void onUpEvent()
	{
		base.onUpEvent();
		// Up from ap returns to the middle soul if that was the previous selection and otherwise
		// goes to the right one; up from hp goes to the middle or the left one in the same way.
		if (currentObject == apTracker)
		{
			if (prevButton == bossSouls[1])
			{
				GotClicked(bossSouls[1]);
			} else
			{
				GotClicked(bossSouls[2]);
			}
		}
		else if (currentObject == hpTracker)
		{
			if (prevButton == bossSouls[1])
			{
				GotClicked(bossSouls[1]);
			}
			else
			{
				GotClicked(bossSouls[0]);
			}
		}
	}

	protected override void onDownEvent()
	{
		base.onDownEvent();

		if (currentObject == bossSouls[0])
		{
			GotClicked(hpTracker);
		}
		else if (currentObject == bossSouls[1])
		{
			// Down from the middle soul goes back to ap when the selection came from ap, and
			// otherwise goes to hp.
			if (prevButton == apTracker)
			{
				GotClicked(apTracker);
			}
			else
			{
				GotClicked(hpTracker);
			}
		}
		else if (currentObject == bossSouls[2])
		{
			GotClicked(apTracker);
		}
	}

	protected override void onLeftEvent()
	{
		base.onLeftEvent();
		if (currentObject == bossSouls[1])
		{
			GotClicked(bossSouls[0]);
		}
		else if (currentObject == bossSouls[2])
		{
			GotClicked(bossSouls[1]);
		}
		else if (currentObject == apTracker)
		{
			GotClicked(hpTracker);
		}
	}

	protected override void onRightEvent()
	{
		base.onRightEvent();

		if (currentObject == bossSouls[1])
		{
			GotClicked(bossSouls[2]);
		}
		else if (currentObject == bossSouls[0])
		{
			GotClicked(bossSouls[1]);
		}
		else if (currentObject == hpTracker)
		{
			GotClicked(apTracker);
		}
	}
}
