/*
 * Shows a list of reply lines, loaded by id, and lets the player step through them with the
 * vertical stick and confirm one with the action input. FixedUpdate handles moving and confirming.
 * Update then shrinks the chosen line and closes the bubble after a quarter second. All calls go
 * through the single instance that Awake registers. The chosen index is left in the static
 * responseValue, which stays -1 until a choice is made.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerResponseBubble : NPCSpeechBubble
{
    private List<string> responses = new List<string>();

	public string[] responseIdList;

	public static PlayerResponseBubble instance;

	private bool buttonDown;

	private int selectedIndex;

	private float responseSize = 60;

	private float closeTimer;

	private NPCSpeechBubble fromBubble;

	private float defoOpenTimer;

	/// <summary>
	/// Static, so callers can read it after the bubble has closed. Show resets it to -1.
	/// </summary>
	public static int responseValue = -1;

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	private bool moveUp()
	{
		return Buttons.Axis(false).y > 0.1f;
	}

	private bool moveDown()
	{
		return Buttons.Axis(false).y < -0.1f;
	}

	private bool selectedOption()
	{
		return Buttons.Held("Action");
	}

	private bool selectedBack()
	{
		return Buttons.Held("Dodge");
	}

	public static void Show(string[] responseList, NPCSpeechBubble from = null)
	{
		if (instance)
		{
			instance.responseIdList = responseList;
			responseValue = -1;
			instance.fromBubble = from;
			instance.parseResponses();
			instance.responseSize = 60;
			instance.Open(true);
			// For half a second the action input is ignored, so a press that is still held when
			// the bubble opens can't pick a reply at once.
			instance.defoOpenTimer = 0.5f;
		}
	}

	public static void SetPosition(Transform t)
	{
		if (instance)
		{
			instance.transform.position = t.position;
		}
	}

	private void FixedUpdate()
	{
		if (!open)
		{
			return;
		}
		if (defoOpenTimer > 0f)
		{
			defoOpenTimer -= Time.fixedDeltaTime;
		}
		int num = selectedIndex;
		// The buttonDown latch moves the index only once per tilt. The stick must return to centre
		// (the else branch) before the next step.
		if (closeTimer <= 0f)
		{
			if (moveUp())
			{
				if (!buttonDown)
				{
					selectedIndex--;
				}
				buttonDown = true;
			}
			else if (moveDown())
			{
				if (!buttonDown)
				{
					selectedIndex++;
				}
				buttonDown = true;
			}
			else if (defoOpenTimer <= 0f && selectedOption() && IsFullyOpen())
			{
			
				if (fromBubble == null || fromBubble.IsFinished())
				{
					Debug.Log("SELECTED OPTION: "+selectedIndex);
					if (!buttonDown)
					{
						// Update shrinks this by 90 per second. Over the 0.25 s closeTimer it
						// falls to about 117 before Close.
						responseSize = 140;
						for (int i = 0; i < responses.Count; i++)
						{
							if (i != selectedIndex)
							{
								// Lines are blanked rather than removed, so selectedIndex still
								// points at the chosen line.
								responses[i] = "";
							}
						}
						responseValue = selectedIndex;
						showText();
						closeTimer = 0.25f;
					}
				}
				buttonDown = true;
			}
			else
			{
				buttonDown = false;
			}
			// Wraps around: with 3 replies, moving up from 0 gives -1, which becomes 2.
			if (selectedIndex >= responses.Count)
			{
				selectedIndex = 0;
			}
			if (selectedIndex < 0)
			{
				selectedIndex = responses.Count - 1;
			}
			if (num != selectedIndex)
			{
				showText();
			}
		}
	}

	protected override void Update()
	{
		base.Update();
		if (!open)
		{
			return;
		}
		if (closeTimer > 0f)
		{
			if (responseSize > 8f)
			{
				responseSize -= Time.deltaTime * 90f;
				showText();
			}
			closeTimer -= Time.deltaTime;
			if (closeTimer <= 0f)
			{
				Close();
			}
		}
	}

	private void parseResponses()
	{
		responses.Clear();
		responseSize = 60;
		selectedIndex = 0;
		for (int i = 0; i < responseIdList.Length; i++)
		{
			string[] lines = DialogueManager.GetLines(responseIdList[i]);
			// Ids that return no lines are skipped, so indexes count only the lines that loaded.
			if (lines != null && lines.Length != 0)
			{
				Debug.Log(lines[0]);
				responses.Add(lines[0]);
			}
		}
		showText();
	}

	private void showText()
	{
		ShowText(showResponses(responseSize));
		updateShowText();
		SkipTextAhead();
	}

	private string showResponses(float sizeOverride = 16)
	{
		string text = "";
		for (int i = 0; i < responses.Count; i++)
		{
			if (i == selectedIndex)
			{
				// Rich-text tags make only the selected line bold and sized.
				text = text + "<size=" + sizeOverride.ToString() + "><b>";
			}
			text += responses[i];
			if (i == selectedIndex)
			{
				text += "</b></size>";
			}
			if (i < responses.Count - 1)
			{
				text += "\n";
			}
		}
		return text;
	}
}
