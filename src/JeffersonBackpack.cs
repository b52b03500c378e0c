/*
 * Drives the talking backpack worn on the player. Other code switches it on or off and reports
 * events (damage, drowning, rolls, slams, sewers) through the static instance, the backpackOn flag
 * and static methods. The events share a 5-second cooldown, which only the instance's Update
 * counts down. A line reaches the npc speaker only after its previous line has finished. ShowText
 * buffers a blocked line and Update retries it every frame, and outside night time Update resets
 * and hides the backpack.
 */
using UnityEngine;

public class JeffersonBackpack : MonoBehaviour
{
	public static bool backpackOn;
	public static JeffersonBackpack instance;

	public GameObject playerTentacles;
	public NPCCharacter npc;
	public NPCCharacter interactText;

	MaterialPropertyBlock _props;
	private Renderer[] squidRenderers;

	Vector3 normalLocPos;
	Vector3 heavyLocPos;
	Quaternion normalLocRot;
	Quaternion heavyLocRot;
	public Transform heavyTransform;

	private float startTimer;
	private string bufferText;
	private static float cooldown;

	/// <summary>
	/// Play order for the damage quips. It starts in order and is reshuffled after each full pass,
	/// so every quip is heard once before any repeats.
	/// </summary>
	static int[] damageTextIndex = { 0, 1, 2, 3, 4 };
	static string[] damageText = { "jeff_quip_damage1", "jeff_quip_damage2", "jeff_quip_damage3", "jeff_quip_damage4", "jeff_quip_damage5" };
	static int dmgIndex;

	static int drownCount;
	static bool doneRoll;
	static float slamTimer;
	static int slamCount;
	static int sewerCount;
	static bool sewerOverride;


	public static void Reset()
	{
		if (instance != null)
		{
			instance.TurnOff();
		}
		backpackOn = false;
		instance = null;
		SoundEngine.SetState("Jefferson", "Off");
	}

	private void Awake()
	{
		instance = this;
		if (!backpackOn)
		{
			gameObject.SetActive(false);
		}
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	private void Start()
	{
		sewerCount = 0;
		drownCount = 0;
		slamCount = 0;
		doneRoll = false;
		squidRenderers =  GetComponentsInChildren<Renderer>();
		_props = new MaterialPropertyBlock();

		// Both poses are captured once here, and Update swaps between them depending on whether
		// the player's weapon is heavy.
		normalLocPos = transform.localPosition;
		normalLocRot = transform.localRotation;
		heavyLocPos = heavyTransform.localPosition;
		heavyLocRot = heavyTransform.localRotation;
	}

	void updateMaterial()
	{
		if (PlayerGlobal.instance)
		{
			for (int i = 0; i < squidRenderers.Length; i++)
			{
				if (squidRenderers[i] != null)
				{
					squidRenderers[i].GetPropertyBlock(_props);
					_props.SetFloat("_PlayerY", PlayerGlobal.instance.transform.position.y);
					squidRenderers[i].SetPropertyBlock(_props);
				}
			}
		}
	}

	private void Update()
	{
		if (!LightNight.nightTime)
		{
			Reset();
			TurnOff();
			return;
		}

		updateMaterial();

		if (PlayerGlobal.instance.IsCurrentWeaponHeavy())
		{
			transform.localPosition = heavyLocPos;
			transform.localRotation = heavyLocRot;
		}
		else
		{
			transform.localPosition = normalLocPos;
			transform.localRotation = normalLocRot;
		}

		// Counts down from TurnOn. When it expires the quest-start line plays, unless the quest
		// key is already unlocked.
		if (startTimer > 0f)
		{
			startTimer -= Time.deltaTime;
			if (startTimer <= 0f
				&& !GameSave.GetSaveData().IsKeyUnlocked("jeff_quest_done"))
			{
				showText("jeff_quest_start");
			}
		}

		if (cooldown > 0f)
		{
			cooldown -= Time.deltaTime;
		}

		// Slam sets this timer to 1 second and each further slam restarts it, so the line plays
		// one second after the last slam. A pending sewer line takes priority over the slam line.
		if (slamTimer > 0f)
		{
			slamTimer -= Time.deltaTime;
			if (slamTimer <= 0f)
			{
				if (sewerOverride)
				{
					sewerOverride = false;
					instance.showText("jeff_quip_sewer");
				}
				else if (slamCount == 1)
				{
					instance.showText("jeff_quip_slam");
				}
				doCooldown();
			}
		}

		checkTextBuffer();
	}

	public void ClearText()
	{
		if (npc)
		{
			npc.ClearAutoInteract();
		}
	}

	public void TurnOn()
	{
		startTimer = 1f;
		doCooldown();
		SoundEngine.SetState("Jefferson", "On");
		backpackOn = true;
		gameObject.SetActive(backpackOn);
		if (playerTentacles)
		{
			playerTentacles.SetActive(backpackOn);
		}
		AchievementControl.UnlockAchievement("ach_jeff");
	}

	private void showText(string id)
	{
		// Plays as soon as the speaker is idle and does not check the cooldown; each caller
		// decides whether the cooldown applies.
		if (npc.IsFinished())
		{
			npc.speech_id[0].id = id;
			Debug.Log("Jeff text: " + id);
			npc.Trigger();
		}
	}

	private void showInteractText(string id)
	{
		interactText.speech_id[0].id = id;
		interactText.Trigger();
	}

	private bool canShowText()
	{
		Debug.Log("Jeff: " + npc.IsFinished() + " cds: "+ cooldown);
		return npc.IsFinished() && cooldown <= 0f;
	}

	public void ShowText(string id)
	{
		if (canShowText())
		{
			showText(id);
			return;
		}
		// Only the newest blocked line is kept, so an earlier buffered id is overwritten.
		bufferText = id;
	}

	private void checkTextBuffer()
	{
		if (!string.IsNullOrEmpty(bufferText) && canShowText())
		{
			showText(bufferText);
			bufferText = "";
		}
	}

	public void TurnOff()
	{
		SoundEngine.SetState("Jefferson", "Off");
		backpackOn = false;
		gameObject.SetActive(backpackOn);
		if (playerTentacles)
		{
			playerTentacles.SetActive(backpackOn);
		}
	}

	static void doCooldown()
	{
		cooldown = 5f;
	}

	public static void TakeDamage()
	{
		if (cooldown > 0)
		{
			return;
		}

		if (backpackOn)
		{
			// After all five quips are used, the index wraps to 0 and the order is reshuffled in
			// place.
			if (dmgIndex >= damageTextIndex.Length)
			{
				dmgIndex = 0;
				damageTextIndex = shuffle(damageTextIndex);
			}

			if (instance)
				instance.showText(damageText[damageTextIndex[dmgIndex]]);
			dmgIndex++;
			doCooldown();
		}
	}

	public void CantGoThroughDoor()
	{
		instance.showInteractText("jeff_quest_deny");
	}

	public static void Drown()
	{
		if (cooldown > 0)
		{
			return;
		}
		if (backpackOn && instance)
		{
			// drownCount cycles 0, 1, 2, 0, so the quip plays on the 1st, 4th, 7th drown that gets
			// past the cooldown.
			if (drownCount <= 0)
			{
				instance.showText("jeff_quip_drown");
			}
			drownCount++;
			if (drownCount > 2)
			{
				drownCount = 0;
			}
			doCooldown();
		}
	}

	public static void Roll()
	{
		if (cooldown > 0)
		{
			return;
		}
		if (backpackOn && instance && !doneRoll)
		{
			Debug.Log("JEFF ROLL");
			doneRoll = true;
			instance.showText("jeff_quip_roll");
			doCooldown();
		}
	}

	public static void Slam()
	{
		if (cooldown > 0)
		{
			return;
		}
		if (backpackOn && instance)
		{
			slamTimer = 1f;
			slamCount++;
			// slamCount cycles 1, 2, 0, and Update plays the slam quip only when the count is 1,
			// so it plays on the 1st, 4th, 7th slam.
			if (slamCount >= 3)
			{
				slamCount = 0;
			}
		}
	}

	public static void Sewer()
	{
		if (cooldown > 0)
		{
			return;
		}
		if (backpackOn && instance)
		{
			// Only every third sewer entry queues the sewer line, and it plays when the slam timer
			// next runs out.
			if (sewerCount <= 0)
			{
				sewerOverride = true;
				doCooldown();
			}
			sewerCount++;
			if (sewerCount >= 3)
			{
				sewerCount = 0;
			}
		}
	}

	public void PlaySound(string id)
	{
		Debug.Log("JEFFERSON BACKPACK SOUND: " + id);
		SoundEngine.Event(id, gameObject);
	}

	/// <summary>
	/// Fisher–Yates shuffle done in place; the same array is returned.
	/// </summary>
	static int[] shuffle(int[] list)
	{
		int index = list.Length;
		while (index > 0)
		{
			index--;
			int nI = Random.Range(0, index + 1);
			int temp = list[nI];
			list[nI] = list[index];
			list[index] = temp;
		}
		return list;
	}
}
