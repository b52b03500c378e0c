/*
 * Runs a timeline-driven cutscene when triggered. It pauses player input, plays the
 * PlayableDirector, and optionally hides UI and focuses depth of field; it then watches for the
 * director to stop and undoes this in EndCutscene. Most public methods are thin wrappers that
 * timeline signals or animation events can call to steer the player, camera, screen fade, shake,
 * post-processing and save state. A static flag and the owning instance record which cutscene
 * holds the input lock, so OnDestroy or OnDisable of that cutscene can release it. FixedUpdate
 * handles player walking, hold-to-skip and the vignette tween, while Update re-asserts the input
 * pause and detects the end.
 */
using UnityEngine;
using UnityEngine.Playables;
using Cinemachine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

public class Cutscene : ButtonTarget
{
	// DoF focus
	public Transform playerStandPosition;
	public Transform playerLookAt;
	public bool lockInput = true;
	public bool hideUI;
	public GameObject[] activateObjectList;
	public float dofFocusSpeed = 1f;
	public float playerWalkSpeed = 0.4f;
	public bool saveGameOnCutsceneEnd = true;

	private PlayableDirector timeline;
	public AnimationCurve fadeOutCurve;
	public AnimationCurve fadeInCurve;

	public bool skippable;
	private float skipTimer;
	private bool timelinePlaying;
	/// <summary>
	/// Set by Trigger and cleared by EndCutscene or OnDisable; it gates player movement, skipping,
	/// input re-locking, end detection and the LateUpdate position lock.
	/// </summary>
	private bool playing;

	public Transform dofFocus;
	/// <summary>
	/// vignetteTween runs from 0 to 1 over vignetteTime seconds in FixedUpdate; a vignetteTime of
	/// zero leaves the tween idle.
	/// </summary>
	private float vignetteTween = 0f;
	private float vignetteTime = 0f;
	public bool turnOffForceCamOnSetPosition;

	/// <summary>
	/// When set, LateUpdate pins the player to this transform for as long as the cutscene is
	/// playing.
	/// </summary>
	private Transform playerLockTransform;
	
	// Use this for initialization
	private void Start ()
	{
		timeline = GetComponent<PlayableDirector>();
	}

	public PlayableDirector GetTimeline()
	{
		return timeline;
	}

	public void DoActivateTrigger()
	{
		Trigger();
	}

	private void OnDestroy()
	{
		// The shared lock is released only if this instance holds it, so destroying another
		// cutscene leaves the current holder's lock alone; input is unpaused regardless.
		if (locker == this)
		{
			cutsceneInputLocked = false;
			locker = null;
		}
		if(PlayerGlobal.instance)
		{
			PlayerGlobal.instance.UnPauseInput_Cutscene();		
		}
	}
	
	private void OnDisable()
	{
		// If the object is disabled mid-cutscene, Update stops running and never reaches
		// EndCutscene, so input is unpaused here instead.
		if(playing)
		{
			playing = false;
			if(PlayerGlobal.instance)
			{
				PlayerGlobal.instance.UnPauseInput_Cutscene();		
			}
		}
		// Clears the static flag when this instance holds it; locker itself stays set on this
		// path.
		if (lockInput && locker == this)
		{
			Debug.Log("INPUT PAUSE: cutscene disable unlock " + name);
			cutsceneInputLocked = false;
			if(PlayerGlobal.instance)
			{
				PlayerGlobal.instance.UnPauseInput_Cutscene();		
			}
		}
	}

	/// <summary>
	/// While true, Update re-fires the explode effect every frame; ExplodeAnime sets it and
	/// EndAnimeExplosion clears it.
	/// </summary>
	private bool sustainedBlackandWhite;

	/// <summary>
	/// Shared by every cutscene and read through InputLocked; locker records which instance set it.
	/// </summary>
	private static bool cutsceneInputLocked;
	private static Cutscene locker;

	public override void Trigger()
	{
		Debug.Log("Trigger cutscene");
		BaseKey k = GetComponent<BaseKey>();
		// A BaseKey on the same object that already reports unlocked marks the cutscene as done,
		// so it does not replay; EndCutscene unlocks that key.
		if(k && k.IsUnlocked(true))
		{
			return;
		}
		
		base.Trigger();
		
		// Triggering again while playing does nothing beyond base.Trigger.
		if(!playing)
		{
			if(lockInput)
			{
				PlayerGlobal.instance.PauseInput_Cutscene();
			}
			if(lockInput)
			{
				LockInput(this);
			}
			playing = true;
			// Fetched again because Trigger can run before Start has cached the director.
			timeline = GetComponent<PlayableDirector>();
			if(timeline)
			{
				timeline.Play();
			}
			else
			{
				Debug.Log("Cutscene had no timeline: " + name);
			}
			// Set even without a director; Update then sees a null timeline and ends the cutscene
			// on the next frame.
			timelinePlaying = true;
	
			//if point at dof focus
			if(dofFocus && PostprocessingControl.instance)
			{
				PostprocessingControl.instance.SetFocusPoint(dofFocus, dofFocusSpeed);
			}

			//if hide UI
			if(hideUI)
			{
				ToggleUI(false);
			}

			// Stops the most recently shown area-name display, if there is one.
			if(AreaName.lastShown != null) AreaName.lastShown.ForceStop(0.5f);
		}
	}

	public void ResetAnimator()
	{
		PlayerGlobal.instance.ResetAnimator();
	}

	private void FixedUpdate()
	{
		// Player movement if set
		if(playing)
		{
			movePlayer();		
		}
		
		// Skipping if skip is on
		if(skippable && playing)
		{
			// Holding any key while the timeline runs adds 1.5 per second, so a skip needs about
			// 1.25 / 1.5 ≈ 0.83 s of continuous holding. Releasing the key, or a paused timeline,
			// resets the timer to zero.
			if(Buttons.HeldAnyKey() && timelinePlaying) 
			{
				skipTimer += (Time.deltaTime * 1.5f);
			}
			else
			{
				skipTimer = 0;
			}
			
			// The loading circle is given the raw timer, which is 1.25 when the skip fires.
			LoadingCircle.SetPercent(skipTimer);
			
			if(skipTimer >= 1.25f)
			{
				skipCutscene();		
			}
		}
		
		if(vignetteTime > 0)
		{
			// Example: vignetteTime 2 with a 0.02 s fixed step adds 0.01 per step and reaches 1
			// after 100 steps. The value then stays clamped at 1 and LerpTo keeps running until
			// VignetteReset.
			vignetteTween += (Time.fixedDeltaTime / vignetteTime);
			if(vignetteTween >= 1) vignetteTween = 1;
			VignetteControl.instance.LerpTo(Color.black, 0.5f, 0.5f, vignetteTween);
		}
	}
	
	private void movePlayer()
	{
		// Called every fixed step while playing. With both targets set, the player walks to the
		// stand position while facing the look-at point; with only a look-at target, the player
		// just turns.
		if(playerStandPosition != null && playerLookAt != null)
		{
			PlayerGlobal.instance.Cutscene_MoveTo(playerStandPosition.position, playerLookAt.position, playerWalkSpeed);
		}
		else if(playerLookAt != null)
		{
			PlayerGlobal.instance.Cutscene_RotateToward(playerLookAt.position);
		}
	}

	public void SetPlayerState(bool active)
	{
		PlayerGlobal.instance.gameObject.SetActive(active);
	}
	
	void Update()
	{
		if(playing)
		{
			// Input pause and the lock are re-applied every frame, so anything that unpauses input
			// mid-cutscene is overridden until playing is cleared.
			if(lockInput)
			{
				PlayerGlobal.instance.PauseInput_Cutscene();
				if(lockInput)
				{
					LockInput(this);
				}
			}
			//if timeline has ended
			if(timeline == null)
			{
				EndCutscene();
			}
			else if(timeline.state == PlayState.Paused && playing)
			{
				if(timeline.time <= 0)
				{
					EndCutscene();
				}
			}
		}
		if (sustainedBlackandWhite)
		{
			PostProcessCam_Explode.Explode(5f);
		}
	}

	public void AddItem(string itemId)
	{
		if(Inventory.instance)
		{
			Inventory.instance.AddItem(itemId);
		}
	}

	public void SetNPCLookFocus(Transform t)
	{
		NPCIKControl.focusPoint = t;
	}

	public void ClearNPCLookFocus()
	{
		NPCIKControl.focusPoint = null;
	}

	public void SetCanPause(bool canPause)
	{
		if(UIMenuPauseController.instance)
		{
			UIMenuPauseController.instance.SetCanPause(canPause);
		}
	}

	public void ResumeControl()
	{
		// Has effect only when lockInput is set. Update re-pauses input every frame while playing,
		// so EndCutscene clears playing before calling this.
		if(lockInput)
		{
			PlayerGlobal.instance.UnPauseInput_Cutscene();
			cutsceneInputLocked = false;
			PlayerGlobal.instance.UnPauseInput_Talk();  
		}
	}

	/// <summary>
	/// Clearing timelinePlaying also halts skip progress, because FixedUpdate resets skipTimer
	/// while it is false.
	/// </summary>
	public void PauseTimeline()
	{
		timeline.Pause();
		timelinePlaying = false;
	}
	
	public void ResumeTimeline()
	{
		timeline.Resume();
		timelinePlaying = true;
	}

	public bool IsTimelinePlaying()
	{
		return timelinePlaying;
	}

	/// <summary>
	/// Order matters here. playing is cleared first so Update stops re-locking, then control, shake
	/// and DoF are restored and the activate list is toggled. After that the BaseKey is unlocked so
	/// Trigger refuses to replay, and the game is saved last if requested.
	/// </summary>
	public void EndCutscene()
	{
		Debug.Log("End Cutscene");
		playing = false;
		ResumeControl();
		StopShake();
		PostprocessingControl.instance.ResetDof();

		ActivateNextObjects();
		
		BaseKey k = GetComponent<BaseKey>();
		if(k)
		{
			k.Unlock();
		}

		cutsceneInputLocked = false;
		locker = null;
		SetPlayerFear(false);

		CutsceneAchievement a = GetComponent<CutsceneAchievement>();
		if(a != null)
		{
			a.Unlock();
		}

		Reset();

		if(dofFocus && PostprocessingControl.instance)
		{
			// Focus is cleared only if it still points at this cutscene's dofFocus, leaving a
			// focus set by something else untouched.
			if(PostprocessingControl.instance.GetFocusPoint() == dofFocus)
			{
				PostprocessingControl.instance.SetFocusPoint(null, 100f);
			}
		}
		if(hideUI)
		{
			ToggleUI(true);
		}	

		PlayerGlobal.instance.SetGodMode(false);
		if(saveGameOnCutsceneEnd)
		{
			SaveGame();
		}
	}
	
	public void ForceResetDof()
	{
		PostprocessingControl.instance.ForceResetDof();
	}

	public void ResetJefferson()
	{
		if(JeffersonBackpack.instance && JeffersonBackpack.backpackOn)
		{
			JeffersonBackpack.instance.TurnOff();	
		}
	}

	public void SetDofFocalLength(float value)
	{
		PostprocessingControl.instance.SetFocalLength(value);
	}
	public void SetDofFocus(Transform dFoc)
	{
		if(PostprocessingControl.instance)
		{
			PostprocessingControl.instance.SetFocusPoint(dFoc, 100f);
		}
	}

	public void ClearDofFocus()
	{
		if(PostprocessingControl.instance)
		{
			PostprocessingControl.instance.SetFocusPoint(null, 100);
		}
	}
	
	/// <summary>
	/// Toggles each non-null listed object rather than only switching it on, so an object that
	/// starts active is turned off. With turnoff true, this cutscene's own object is disabled
	/// afterwards, which runs OnDisable.
	/// </summary>
	public void ActivateNextObjects(bool turnoff = false)
	{
		for(int i = 0; i < activateObjectList.Length; i ++)
		{
			if(activateObjectList[i] != null)
			{
				activateObjectList[i].SetActive(!activateObjectList[i].activeSelf);
			}
		}
		if(turnoff)
		{
			gameObject.SetActive(false);
		}
	}
	
	public void ReturnToTitle()
	{
		Time.timeScale = 0;
		GameSceneManager.ReturnToTitle();
	}

	public void DisableObject(GameObject obj)
	{
		obj.SetActive(false);
	}

	public void ShowSilhouettes(bool value)
	{
		PlayerGlobal.instance.UseSilhouette(value);
	}

	public void Fade(float t = 1f)
	{
		ScreenFade.instance.FadeOut(t, true);
	}
	
	public void SetFadeColorSoul()
	{
		ScreenFade.instance.SetColor(new Color(255f/255f, 229f/255f, 235f/255f, 255f/255f));
	}
	
	/// <summary>
	/// Unlike FadeOut, this first clears the stored fade colour and the fade lock and forces black
	/// before fading.
	/// </summary>
	public void FadeToBlack(float t)
	{
		ScreenFade.instance.ClearStoredFadeColor();
		ScreenFade.instance.UnLockFade();
		ScreenFade.instance.SetColor(Color.black);	
		ScreenFade.instance.FadeOut(t, true);
	}

	public void FadeIn(float t = 1f)
	{
		ScreenFade.instance.FadeIn(t, true);
	}
	
	public void FadeOut(float t = 1f)
	{
		ScreenFade.instance.FadeOut(t, true);
	}

	public void FadeOutWhite(float t = 1f)
	{
		ScreenFade.instance.FadeOut(t, true, fadeOutCurve);
		ScreenFade.instance.SetColor(Color.white);
	}
	
	public void FadeInWhite(float t = 1f)
	{
		ScreenFade.instance.FadeIn(t, true, fadeInCurve);
		ScreenFade.instance.SetColor(Color.white);
	}

	public void SetChromatic(float value)
	{
		PostprocessingControl.instance.SetChromaticValue(value);
	}

	public void VignetteDarken(float t)
	{
		// Starts the FixedUpdate tween toward a black vignette over t seconds; a t of zero or
		// below starts nothing.
		vignetteTime = t;
		vignetteTween = 0f;
	}
	
	public void VignetteReset()
	{
		vignetteTime = 0f;
		vignetteTween = 0f;
		VignetteControl.instance.LerpTo(Color.black, 0f, 0f, 0f);
	}
	
	public void UnlockPower(string id)
	{
		if(WeaponSwitcher.instance)
		{
			// Any id other than these three is ignored.
			if(id == "fire")
			{
				WeaponSwitcher.instance.UnlockFire();
			}
			else if(id == "bombs")
			{
				WeaponSwitcher.instance.UnlockBombs();
			}
			else if(id == "hookshot")
			{
				WeaponSwitcher.instance.UnlockHooskhot();
			}
		}
	}

	public void ShowPlayer(bool show = true)
	{
		PlayerGlobal.instance.ShowMesh(show);
	}
	public void ResetPlayerAnimationRotation()
	{
		PlayerGlobal.instance.ResetAnimationRotation();
	}

	public void LoadScene(string nextScene)
	{
		GameSceneManager.LoadScene(nextScene);
	}
	
	public void SetSceneFadeInTime(float value)
	{
		GameSceneManager.SetFadeInTime(value);	
	}
	
	public void LoadSceneNoSoundFade(string nextScene)
	{
		GameSceneManager.LoadSceneFadeOut(nextScene, 1f, false);
	}
	
	public void Shake(float p)
	{
		// Scales both shake amounts by p with a fixed 12; e.g. p 2 passes 10 and 30.
		ScreenShake.ShakeXY(5f * p, 15f * p, 12);
	}
	
	public void ShakeTail(float t)
	{
		// The integer argument is t * 50 truncated toward zero; e.g. t 0.5 passes 25.
		ScreenShake.ShakeXY(8f, 5f, (int)(t * 50f));
	}

	public void GainSouls(int value)
	{
		if(Inventory.instance)
		{
			Inventory.GainSoul(value);
		}
	}
	
	public void ShakeSteady(float p)
	{
		ScreenShake.Shake(p, 99999, 0f);
	}

	public void StopShake()
	{
		ScreenShake.StopShake();
	}
	
	public void PlayerControl(bool canMove)
	{
		if(canMove)
		{
			PlayerGlobal.instance.UnPauseInput_Cutscene();		
		}
		else
		{
			PlayerGlobal.instance.PauseInput_Cutscene();		
		}
	}
	
	public void CameraTrackPlayer(bool able)
	{
		if(CameraMovementControl.instance)
		{
			CameraMovementControl.instance.CanTrackFocus(able);
		}
	}

	public void SetDissolveCorpses(bool value)
	{
	}

	public void PlaySound(string eventId)
	{
		SoundEngine.Event(eventId);
	}
	
	public void PlayPlayerAnimation(string a)
	{
		PlayerGlobal.instance.SetAnimBool(a, true);
	}
	
	public void StopPlayerAnimation(string a)
	{
		PlayerGlobal.instance.SetAnimBool(a, false);
	}

	public void ForcePlayerAnimation(string a)
	{
		PlayerGlobal.instance.PlayAnim(a);
	}
	
	public void SetPlayerFear(bool value)
	{
	}
	
	public void ForceDayTime()
	{
		LightNight.Reset();
	}

	public void SetFadeColor(Color c)
	{
		ScreenFade.instance.SetColor(c);	
	}

	public void SetFadeBlack()
	{
		SetFadeColor(Color.black);
	}
	
	public void ForcePlyerPosition()
	{
		// Copies both position and rotation from the stand transform; does nothing after
		// ClearStandPos.
		if(playerStandPosition != null)
		{
			PlayerGlobal.instance.SetPosition(playerStandPosition.position, false, turnOffForceCamOnSetPosition);
			
			PlayerGlobal.instance.SetRotation(playerStandPosition.rotation);
		}
	}

	public void ForcePlayerRotation()
	{
		if(playerStandPosition != null)
		{
			PlayerGlobal.instance.SetRotation(playerStandPosition.rotation);
		}
	}

	public void SetPlayerRotation(float value)
	{
		PlayerGlobal.instance.SetRotation(Quaternion.Euler(0, value, 0));	
	}

	public void ForceWeaponPosUpdate()
	{
		PlayerGlobal.instance.ForceWeaponPosUpdate();
	}

	/// <summary>
	/// With both cleared, movePlayer stops steering the player for the rest of the cutscene.
	/// </summary>
	public void ClearStandPos()
	{
		playerStandPosition = null;
		playerLookAt = null;
	}

	/// <summary>
	/// Only moves the playhead to the end; cleanup waits for Update to see the director finish and
	/// call EndCutscene.
	/// </summary>
	private void skipCutscene()
	{
		// Skim to endish mode
		timeline.time = timeline.duration; 
		
		LoadingCircle.SetPercent(0f);
	}
	
	public void ToggleUI(bool on)
	{
		if(on)
		{
			UI_Control.ShowUI();
		}
		else
		{
			UI_Control.HideUI();
		}
	}

	public void SetDofActive(bool value)
	{
		PostprocessingControl.instance.SetDofActive(value);
	}

	public void UnlockKey(string id)
	{	
		GameSave.GetSaveData().SetKeyState(id, true);
	}

	public void SaveGame()
	{
		GameSave.SaveGameState();
	}

	/// <summary>
	/// Passing null releases the lock. EndCutscene does not clear it, but it only applies while
	/// playing.
	/// </summary>
	public void LockPlayerToTransform(Transform t)
	{
		// Lock position to transform
		playerLockTransform = t;
	}

	public void ExplodeAnime(float t)
	{
		sustainedBlackandWhite = true;
		PostProcessCam_Explode.Explode(t);
	}

	public void EndAnimeExplosion(float t)
	{
		sustainedBlackandWhite = false;
		PostProcessCam_Explode.Explode(t);
	}

	/// <summary>
	/// Runs after every Update, so it overrides any player movement made earlier in the same frame.
	/// </summary>
	new private void LateUpdate()
	{
		if(playing)
		{
			if(playerLockTransform)
			{
				PlayerGlobal.instance.SetPosition(playerLockTransform.position);
			}
		}
	}

	public void SetCameraGlitchActive(bool value)
	{
		if(PostProcessCam_Glitch.instance)
		{
			if(value)
			{
				PostProcessCam_Glitch.instance.StartGlitch();
			}
			else
			{
				PostProcessCam_Glitch.instance.StopGlitch();
			}
		}
	}

	public void SetCameraCutsceneMode(bool value)
	{
		CameraMovementControl.instance.SetCutsceneMode(value);
	}

	public void SetCameraPos(Transform t)
	{
		CameraMovementControl.instance.SetPosition(t.position, true);
	}

	public void ZoomIn(float t)
	{
		FovZoom.instance.ZoomTemp(0.2f,t);
	}

	/// <summary>
	/// True from Trigger until EndCutscene, ResumeControl, or the owning cutscene being disabled or
	/// destroyed.
	/// </summary>
	public static bool InputLocked()
	{
		return cutsceneInputLocked;
	}
	
	private static void LockInput(Cutscene from)
	{
		cutsceneInputLocked = true;
		locker = from;
	}
	
	public void UnlockAchievement(string id)
	{
		AchievementControl.UnlockAchievement(id);
	}

	public void HealToFull()
	{
		if(PlayerGlobal.instance)
		{
			PlayerGlobal.instance.HealToFull();
		}
	}
}
