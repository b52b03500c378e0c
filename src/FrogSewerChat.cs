/*
 * Moves a sewer grate from its base transform toward the frog's hat bone over 0.5 s after
 * Anim_StartSewerLift, and back after Anim_EndSewerLift. tween is shared: it rises from 0 to 1
 * while on and falls from 1 to 0 once end is set. Two seconds after the return begins, the
 * dialogue is triggered.
 */
using UnityEngine;

public class FrogSewerChat : MonoBehaviour
{
	public Transform sewerGrate;
	public Transform frogHatBone;
	public Transform sewerBaseTransform;

	public AnimationCurve addCurve;

	public NPCCharacter dialogue;
	float tween;

	bool on;
	bool end;
	bool allDone;
	/// <summary>
	/// On disable the grate snaps home and the lift counts as ended. If the dialogue has played,
	/// its NPC is destroyed and talk-paused input is resumed.
	/// </summary>
	private void OnDisable()
	{
		if(on || end)
		{
			end = true;
			tween = 0;
			if(sewerGrate != null)
			{
				sewerGrate.position = sewerBaseTransform.position;
				sewerGrate.rotation = sewerBaseTransform.rotation;
			}
		}

		if(playedSewerDialogue && dialogue)
		{
			Destroy(dialogue.gameObject);
			PlayerGlobal.instance.UnPauseInput_Talk();
		}
	}
	void Start()
	{
		
	}
	
	void Update()
	{
		if (sewerChatTimer > 0)
		{
			sewerChatTimer -= Time.deltaTime;
			if (sewerChatTimer <= 0)
			{
				if (dialogue)
				{
					playedSewerDialogue = true;
					dialogue.Trigger();
					SoundEngine.Event("SwampKing_FloorTileExtra", gameObject);
				}
			}
		}

		if(end)
		{
			if(tween > 0)
			{
				tween -= Time.deltaTime / 0.5f;
				if(tween <= 0)
				{
					// allDone makes the landing shake happen only once.
					if(!allDone)
					{
						allDone = true;
						ScreenShake.ShakeXY(4, 12, 12, 0f, null);
					}
					
					tween = 0;
				}
				// On the way back, the curve offset is scaled by 10 instead of 4, giving a higher
				// arc.
				sewerGrate.position = Vector3.Lerp(sewerBaseTransform.position, frogHatBone.position + Vector3.up * addCurve.Evaluate(tween) * 10, tween);
				sewerGrate.rotation = Quaternion.Lerp(sewerBaseTransform.rotation, frogHatBone.rotation, tween);
			}
		}
		else
		{
			if(on)
			{
				tween += Time.deltaTime / 0.5f;
				if(tween > 1)
				{
					tween = 1;
				}
				sewerGrate.position = Vector3.Lerp(sewerBaseTransform.position, frogHatBone.position + Vector3.up * addCurve.Evaluate(tween) * 4, tween);
				sewerGrate.rotation = Quaternion.Lerp(sewerBaseTransform.rotation, frogHatBone.rotation, tween);
			}
		}
	}

	float sewerChatTimer;
	bool playedSewerDialogue;

	public void Anim_StartSewerLift()
	{
		if(!on)
		{
			on = true;
			SoundEngine.Event("SwampKing_FloorTileAppear", gameObject);
		}
	}
	public void Anim_EndSewerLift()
	{
		if(!end)
		{
			end = true;
			tween = 1f;
			sewerChatTimer = 2;
			SoundEngine.Event("SwampKing_FloorTileDisappear", gameObject);
		}
	}
}
