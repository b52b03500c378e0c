using UnityEngine;

public class NPCAutoTalk : MonoBehaviour {
	
	public float holdTime = 1;	//How long it takes after the speech bubble appears to press next.
	NPCCharacter npcCharacter;
	public float[] holdTimeSpecific;
	
	int index;
	float timer;
	
	public bool fromEndOfText;
	
	public GameObject[] activateObjects;
	bool didFinish;
	
	void Start()
	{
		npcCharacter = GetComponent<NPCCharacter>();	
	}
	
	void Update() {
		if(npcCharacter)
		{
			if(npcCharacter.IsCompleted() == false && npcCharacter.IsTriggered() && canGo())
			{
				if(timer < getHoldTime()) timer += Time.deltaTime;
				if(timer >= getHoldTime())
				{
					npcCharacter.NextLine();
					index ++;
					timer = 0;
				}
			}
			else if(npcCharacter.IsCompleted() && didFinish == false)
			{
				didFinish = true;
				if(activateObjects.Length > 0)
				{
					for (int i = 0; i < activateObjects.Length; i ++) {
						if(activateObjects[i] != null)
							activateObjects[i].SetActive(true);
					}
				}
			}
		}
	}
	
	///<summary>Checks whether the dialogue allows for auto timer.</summary>
	///<remarks>
	///When waiting for the end of text, the current speech bubble must have finished playing first.
	///</remarks>
	bool canGo()
	{
		if(fromEndOfText)
		{
			if(npcCharacter.IsCurrentSpeechBubbleFinished())
				return true;    //will move past current msg to next msg in n seconds
			else
				return false;   //will not move past current msg (and wait n seconds) until current msg is done playing
			                    // scrolling
		}
		
		return true; //will move past current msg in n seconds
	}
	
	float getHoldTime()
	{
		if(holdTimeSpecific.Length > 0 && index < holdTimeSpecific.Length)
		{
			return holdTimeSpecific[index];
		}
		return holdTime;
	}
}
