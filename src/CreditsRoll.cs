using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Playables;

///<summary>
///Handles the credits sequence.Part of the Credits scene.
///</summary>
public class CreditsRoll : MonoBehaviour {
	
	///<summary>The GameObjects for each credit screen.</summary>
	public GameObject[] screens;
	
	///<summary>The text objects on each screen. Accessed by [screenIndex][textObjectIndex] for each screen.</summary>
	TMP_Text[][] textList;
	
	///<summary>Whether the screen at that index should show.
	///The 2d array textList is what is actually modified. That's fed into the fade curve.</summary>
	bool[] showText;
	
	///<summary>How long it takes for the screens to fade in and out, in seconds.</summary>
	public float fadeTime = 1.5f;
	
	///<summary>The color of the credit screen text.</summary>
	Color textColor = Color.white;
	
	int index;
	
	///<summary>scrolling speed of the last screen.</summary>
	public float scrollSpeed;
	float useScrollSpeed;
	
	///<summary>internal 3d position of the last screen.</summary>
	Vector3 scrollPos;
	
	///<summary>The amount of time to wait before scolling starts.</summary>
	public float scrollDelay;
	
	///<summary>Reference to the credits scene timeline Playable Director.
	///Used to pause and unpause the timeline once the last scene starts scrolling.</summary>
	PlayableDirector timeline;
	
	///<summary>The text box of the scrolling screen. Its preferred height decides when scrolling ends.</summary>
	public RectTransform scrollTextBox;
	
	///<summary>Whether the last screen has finished scrolling.</summary>
	bool finishedScroll;
	
	
	/// <summary> 
	/// Prepares the credit screens and hides them at the start of the scene.
	/// </summary> 
	///<remarks>
	///Builds the per-screen text arrays and sets every screen's text fully transparent.
	///</remarks>
	void Start ()
	{
		//Start by pausing the input for the player.
		if(PlayerGlobal.instance)
			PlayerGlobal.instance.PauseInput_Cutscene();
		

		textList = new TMP_Text[screens.Length][];
		showText = new bool[screens.Length];
		for (int i = 0; i < screens.Length; i ++) {
			textList[i] = screens[i].GetComponentsInChildren<TMP_Text>();
			setScreenAlpha(i, 0);
		}
		scrollPos = screens[screens.Length-1].transform.position;
		
		UI_Control.HideUI(); //Here for when Shadow may have died while inside. Reviving may reset particles, making the HUD reappearing.
		timeline = gameObject.GetComponent<PlayableDirector>();
		PlayerGlobal.GetCamera().backgroundColor = Color.black;
		
		PlayerGlobal.instance.PlayAnim("Idle_Blend");
	}
	
	///<summary>
	///Every frame, checks an array of bools. Indicates whether screen should display.
	///Gradually brings the screen to full or none opacity over the course of a few seconds, depending on bool.
	///Cannot simply activate the Unity object, since it does not have an initial transition.
	///The player can't move during the credits.
	///</summary>
	void Update () {
		
		//Make sure to pause the player input every frame. Sometimes the input is unpaused on the same frame the scene loads.
		//Especially since the Post Wall Jump transition.
		if(PlayerGlobal.instance)
		{
			PlayerGlobal.instance.PauseInput_Cutscene();
			PlayerGlobal.instance.ShowMesh(false);
		}
		
		//Here for when Shadow may have died while inside. Reviving may reset particles, making the HUD reappearing.
		UI_Control.HideUI();
		
		//For each credit screen/set of text, determine alpha.
		for (int i = 0; i < screens.Length; i ++) {
			updateScreen(i, showText[i]);
		}
		
		//This process is here instead of in the index changers because framerate issues.
		if(IsScrollingIndex() && !finishedScroll)
		{
			Debug.Log("Scroll credits TRUE");
			if(scrollDelay > 0)
			{
				scrollDelay -= Time.deltaTime;
				return;	//Don't try and scroll the credits, just have an empty screen for an extra moment after that dust transition.
			}
			if(Buttons.HeldAnyKey()) scrollPos.y += (scrollSpeed * 4) * Time.deltaTime * 60 * (Screen.height  / 720f);
			scrollPos.y  	   += scrollSpeed * Time.deltaTime * 60 * (Screen.height  / 720f);
			

			screens[screens.Length -1].transform.position = scrollPos;
			RectTransform rectTransform = screens[screens.Length -1].GetComponent<RectTransform>();
			if(rectTransform)
			{
				Debug.Log( "Scroll: " + scrollPos.y + " prefHeight: " + LayoutUtility.GetPreferredHeight (scrollTextBox) + " sizeDelta: " + rectTransform.sizeDelta.y + " rtPosY: " + rectTransform.position.y + " rtAposY: " + rectTransform.anchoredPosition.y);
				if(rectTransform.anchoredPosition.y > LayoutUtility.GetPreferredHeight (scrollTextBox) + rectTransform.sizeDelta.y)
				{
					Debug.Log("FIN");
					finishedScroll = true;
					timeline.Resume();
				}
				
			}
		}
		else
		{
			Debug.Log("Scroll credits FALSE");
		}
	}
	
	public void LoadRespawnScene()
	{
		//Modified from DeathQuit.Restart.
		LevelSpawn.currentSpawnID = "credit_spawn";
		GameSave.GetSaveData().SetSpawnPoint("lvlConnect_Fortress_Mountaintops", "credit_spawn");
		//directly load the scene, fade and breakables are only when player signals death.
		GameSceneManager.LoadScene("lvlConnect_Fortress_Mountaintops", true);
		ScreenFade.instance.SetColor(Color.black, false);
		GameSceneManager.SetFadeInTime(4f);
		UI_Control.ShowUI();
		PlayerGlobal.instance.ShowMesh(true);
		
		//Re-enabled pausing and show game controls since this could be loaded in from pause menu.
		if(UIMenuPauseController.instance)
			UIMenuPauseController.instance.SetCanPause(true);
			
		//Unlock the game finishing achievement.
		AchievementControl.UnlockAchievement("ach_game");
		
		GameSave.SaveGameState();
	}

	///<summary>Sends a sound event to the global manager. Used during the credits.</summary>
	///<param name="id">The name of the sound event in WWise, in STRING form.</param>
	public void PlaySound(string id)
	{
		SoundEngine.Event(id, gameObject);
	}
	
	///<summary>Sets the above showText parameter using current index.
	///updateScreen updates the text alpha values from here.
	///Called from an Animation Event. Not best practice, but it's better than relying on time.</summary>
	public void ShowText()
	{
		if(index < showText.Length)
			showText[index] = true;
	}
	
	///<summary>Inverse of above.
	///Index is only incremented here.
	///Index can only go at the end and start of the timer. Can't use the animation assigned to each transition for timing.
	///Called from an Animation Event. Not best practice, but it's better than relying on time.</summary>
	public void HideText()
	{
		if(index < showText.Length)
			showText[index] = false;
		index++;
	}
	
	///<summary>Alias for the last index. Used to make the last screen scroll.</summary>
	///<returns>Whether the last screen should scroll.</returns>
	bool IsScrollingIndex()
	{
		return index == screens.Length-1 && textList[screens.Length-1][0].color.a >= 1;
	}
	
	///<summary>Sets the opacity values for all message screens.</summary>
	///<param name="screenId">The index of the screen's GameObject.</param>
	///<param name="show">Whether it is actively showing or not.</param>
	void updateScreen(int screenId, bool show)
	{
		//One of the component does not have any text.
		if(textList[screenId].Length == 0)
			return;
		
		float gotA = textList[screenId][0].color.a;
		if(show)
		{
			gotA += Time.deltaTime / fadeTime;
			if(gotA > 1)
			{
				gotA = 1;
			}
		}
		else
		{
			gotA -= Time.deltaTime / fadeTime;
			if(gotA < 0)
			{
				gotA = 0;
			}
		}
		
		setScreenAlpha(screenId, gotA);
	}
	
	///<summary>Sets all text on a screen to a certain opacity.</summary>
	///<param name="screenId">The index of the screen's GameObject.</param>
	///<param name="a">The opacity being set across all text in the screen.</param>
	void setScreenAlpha(int screenId, float a)
	{
		//One of the component does not have any text.
		if(textList[screenId].Length == 0)
			return;
			
		for (int i = 0; i < textList[screenId].Length; i ++) {
			textColor.a = a;
			textList[screenId][i].color = textColor;
		}
	}
	
	public void FadeOut(float t)
	{
		if(ScreenFade.instance != null)
			ScreenFade.instance.FadeOut (t, true, null);
	}
}
