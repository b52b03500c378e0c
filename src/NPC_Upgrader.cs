/*
 * Runs the upgrade vendor. Trigger starts the intro speech. When the speech starts the banker
 * looks at the player and pauses. When it ends the menu opens and the talk input pause is swapped
 * for a cutscene pause. FixedUpdate then waits for the menu to close and sends the banker back to
 * writing.
 */
using UnityEngine;

public class NPC_Upgrader : ButtonTarget
{
	public NPCCharacter introSpeech;
	public UIObject menu;
	public GameObject menuParent;
	public Animator bankerAnimator;
	private AILookAtIK lookIk;
	private bool active;
	private bool speechDone;
	// Start is called before the first frame update
	void Start()
	{
		lookIk = bankerAnimator.gameObject.GetComponent<AILookAtIK>();
	}

	public override void Trigger()
	{
		base.Trigger();
		if (introSpeech)
		{
			introSpeech.Trigger();
		}
	}

	void openMenu()
	{
		active = true;
		menu.gameObject.SetActive(true);
		if (menuParent)
		{
			menuParent.SetActive(true);
		}
		menu.GainFocus();
		if (UIMenuPauseController.instance)
		{
			UIMenuPauseController.instance.SetCanPause(false);
		}
	}

	void FixedUpdate()
	{
		// speechDone keeps stop from firing during the speech, before the menu has been opened.
		if (active && speechDone)
		{
			if (!menu.gameObject.activeInHierarchy)
			{
				stop();
			}
		}
	}

	void stop()
	{
		Debug.Log("MARK End anim");
		active = false;
		if (menuParent)
		{
			menuParent.SetActive(false);
		}
		lookIk.alwaysLookAtPlayer = false;
		bankerAnimator.SetTrigger("write");
	}

	void startAnim()
	{
		speechDone = false;
		Debug.Log("MARK Start anim");
		active = true;
		lookIk.alwaysLookAtPlayer = true;
		bankerAnimator.SetTrigger("pause");
	}

	public void SpeechComplete()
	{
		speechDone = true;
		openMenu();
		PlayerGlobal.instance.UnPauseInput_Talk();
		PlayerGlobal.instance.PauseInput_Cutscene();
	}

	public void SpeechStarted()
	{
		startAnim();
	}
}
