/*
 * Yes/no prompt that scales in when enabled, treats left as yes and right as no, and reports the
 * answer on click to whichever of master, npcMaster and basicMaster are set. Closing is a
 * two-stage countdown in Update. closeDelay must run out first, then closeTween shrinks the prompt
 * and, if asked, deactivates it. Yes is highlighted on enable and again on the first Update.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class UIPrompt : UIObject
{
	public UIButton buttonYes, buttonNo;
	public UIMenu master;
	public NPCCharacter npcMaster;
	public string id, wwiseConfirmSound = "PromptConfirmationConfirm";
	public float promptCloseTime = 1f;
	public GameObject basicMaster;
	public UISelectionCursor cursor;
	protected bool yes, isPromptAwake;
	bool willGoInactive = true;
	float intro, closeTween;
	public float promptCloseDelayTime;
	float closeDelay;

	protected virtual void OnEnable()
	{
		Debug.Log("Enable prompt: " + base.name);

		isPromptAwake = false;

		// With the sound turned off, highlighting yes on enable makes no navigation sound
		// alongside the appear sound.
		buttonYes.playSound = false;
		this.onLeftEvent();
		buttonYes.playSound = true;

		SoundEngine.Event("PromptConfirmationAppear", gameObject);
		// intro falls from 1 to 0 at 10 per second, so the scale-in takes about 0.1 seconds, and
		// clicks are ignored until it reaches 0.
		intro = 1;
		transform.localScale = Vector3.one * (1 - intro);
	}

	protected virtual void wake()
	{
		isPromptAwake = true;
		this.onLeftEvent();
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		if (intro <= 0 && HasControl())
		{
			// Holding Shoot selects no and clicks it on each step while it is held.
			if (Buttons.Held("Shoot"))
			{
				onRightEvent();
				onClickEvent();
			}
		}

	}

	protected override void Update()
	{
		if (intro > 0)
		{
			intro -= Time.unscaledDeltaTime * 10;
			if (intro <= 0)
			{
				intro = 0;
			}
			transform.localScale = Vector3.one * (1 - intro);
		}

		if (closeDelay > 0)
		{
			closeDelay -= Time.unscaledDeltaTime;
		}
		else if (closeTween > 0)
		{
			// closeTween falls at 10 per second, so a promptCloseTime of 1 shrinks the prompt over
			// about 0.1 seconds.
			closeTween -= Time.unscaledDeltaTime * 10;
			if (closeTween <= 0)
			{
				closeTween = 0;

				if (willGoInactive)
				{
					gameObject.SetActive(false);
				}
			}
			transform.localScale = Vector3.one * closeTween;
		}

		base.Update();

		if (!isPromptAwake)
		{
			wake();
		}
	}

	protected override void onLeftEvent()
	{
		yes = true;
		buttonYes.Highlight();
		buttonNo.DeHighlight();

		if (cursor)
		{
			cursor.Highlight(buttonYes);
		}
	}

	protected override void onRightEvent()
	{
		yes = false;
		buttonYes.DeHighlight();
		buttonNo.Highlight();

		if (cursor)
		{
			cursor.Highlight(buttonNo);
		}
	}

	protected override void onClickEvent()
	{
		if (intro <= 0)
		{
			Debug.Log("CLICK");
			if (master)
			{
				master.Close(id, yes);
			}

			if (npcMaster)
			{
				npcMaster.Close(this, yes);
			}

			if (yes)
			{
				SoundEngine.Event(wwiseConfirmSound, gameObject);
			}
			else
			{
				SoundEngine.Event("PromptConfirmationClose", gameObject);
			}

			if (cursor)
			{
				cursor.OptionSelected();
			}

			if (basicMaster)
			{
				if (yes)
				{
					basicMaster.SendMessage("PromptClicked_Yes");
				}
				else
				{
					basicMaster.SendMessage("PromptClicked_No");
				}
			}
		}
	}

	public override void LoseFocus(bool changeActiveState = true)
	{
		this.loseFocus();
		// Does not call the base, so no UITransition is used; passing false keeps the object
		// active after it shrinks.
		this.willGoInactive = changeActiveState;
		this.closeTween = this.promptCloseTime;
		this.closeDelay = this.promptCloseDelayTime;
	}

	public void ForceClosed()
	{
		// Zeroes the delay and the tween so the prompt hides at once instead of animating.
		LoseFocus(true);
		this.closeTween = 0;
		this.closeDelay = 0;

		transform.localScale = Vector3.one * closeTween;
		gameObject.SetActive(false);
	}

	public override void GotClicked(UIButton button)
	{
		base.GotClicked(button);
		// Any button other than buttonYes counts as no.
		if (button == buttonYes)
		{
			onLeftEvent();
		}
		else
		{
			onRightEvent();
		}
		onClickEvent();
	}
}
