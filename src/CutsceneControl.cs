/*
 * Applies the latest reached stage of a save-key sequence. Scanning back from the last stage, the
 * first whose key is empty or unlocked fires its event and toggles its objects, and every earlier
 * stage only has turnOff disabled. Checks run on Start, on OnEnable, or every frame depending on
 * the flags.
 */
using UnityEngine;
using UnityEngine.Events;

public class CutsceneControl : MonoBehaviour
{
	[System.Serializable]
	public class CutsceneStage
	{
		[HideInInspector]
		public bool used;
		public string keyId;
		public GameObject turnOn;
		public GameObject turnOff;
		public UnityEvent triggerEvent;
	}
	public bool onLoadOnly;
	public bool onEnableOnly;
	
	public CutsceneStage[] stages;
	
	private void OnDisable()
	{
		
	}
	
	// Use this for initialization
	private void Start () {
		if(onLoadOnly)
		{
			check();
		}
	}

	private void OnEnable() {
		if(onEnableOnly)
		{
			check();
		}
	}

	// Update is called once per frame
	void Update () {
		if(!onLoadOnly && !onEnableOnly)
		{
			check();
		}
	}

	private void check()
	{
		bool keysMet = false;
		// Example: with stages 0–2 and only stage 1's key unlocked, stage 2 is passed over, stage
		// 1 fires, and stage 0 only has turnOff disabled. The used flag keeps each stage from
		// acting more than once.
		for(int i = stages.Length - 1; i >= 0; i --)
		{
			if(stages[i] != null)
			{
				if(keysMet)
				{
					if(!stages[i].used)
					{
						if(stages[i].turnOff != null)
						{
							stages[i].turnOff.SetActive(false);
						}
	
						stages[i].used = true;
					}
				}
				else if(stages[i].keyId == "" || GameSave.currentSave.IsKeyUnlocked(stages[i].keyId))
				{
					if(!stages[i].used)
					{	
						Debug.Log("Cutscene Control - next: " + stages[i].keyId);
						if(stages[i].triggerEvent != null)
						{
							stages[i].triggerEvent.Invoke();
						}
						
						if(stages[i].turnOff != null)
						{
							stages[i].turnOff.SetActive(false);
						}
						
						if(stages[i].turnOn != null)
						{
							stages[i].turnOn.SetActive(true);
						}
						
						stages[i].used = true;
					}
					keysMet = true;
				}
			}
		}
	}
}
