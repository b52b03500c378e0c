/*
 * On start, checks the three kill keys to choose which area object to show and which intro NPC to
 * use. It then writes a return line into that NPC's first speech entry, chosen by how many of the
 * three keys are unlocked. Three save-data key states are cleared first.
 */
using UnityEngine;

public class KeyDecider : MonoBehaviour
{	
	public BaseKey killedGrandma;
	public BaseKey killedFrog;
	public BaseKey killedYeti;
	
	public GameObject showGrandma;
	public GameObject showForest;
	public GameObject showMountain;
	
	public NPCCharacter granIntro;
	public NPCCharacter frogIntro;
	public NPCCharacter yetiIntro;
	private NPCCharacter targetIntro;
	
	public string return1 = "old_crow_return_re";
	public string return2 = "old_crow_return_1";
	public string return3 = "old_crow_return_2";

	private void Start()
	{
		decide();
	}

	private void decide()
	{
		if(killedGrandma.IsUnlocked(true))
		{
			if(killedFrog.IsUnlocked(true))
			{
				targetIntro = yetiIntro;
				showMountain.SetActive(true);
			}
			else
			{
				targetIntro = frogIntro;
				showForest.SetActive(true);
			}
		}
		else
		{
			targetIntro = granIntro;
			showGrandma.SetActive(true);
		}
		
		setIntroString();
	}

	void setIntroString()
	{
		GameSave.GetSaveData().SetKeyState("oldcrow_soul_1", false);
		GameSave.GetSaveData().SetKeyState("oldcrow_soul_2", false);
		GameSave.GetSaveData().SetKeyState("oldcrow_soul_3", false);
		
		int souls = 0;
		if(killedGrandma.IsUnlocked(true))
			souls++;
		if(killedFrog.IsUnlocked(true))
			souls++;
		if(killedYeti.IsUnlocked(true))
			souls++;

		string str = return1;
		// Zero kills keep return1, one gives return2, and two or three give return3. For example,
		// grandma and frog killed means souls 2, the yeti intro and return3.
		if(souls == 1)
			str = return2;
		else if(souls >= 2)
			str = return3;
		
		if(targetIntro != null && targetIntro.speech_id.Length > 0)
		{
			targetIntro.speech_id[0].id = str;
			Debug.Log("Set Crow speech: " + str);
		}
	}
}
