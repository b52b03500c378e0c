/*
 * Same backward stage scan as the save-key version, but driven by BaseKey components. The latest
 * stage whose key is missing or unlocked switches its objects and then fires its event, and
 * earlier stages only have turnOff disabled. check runs on Start when onLoadOnly is set, otherwise
 * every frame; ForceCheck runs the same scan on demand.
 */
using UnityEngine;
using UnityEngine.Events;

public class CutsceneControlRealKeys : MonoBehaviour
{
	[System.Serializable]
	public class CutsceneStage
	{
		[HideInInspector]
		public bool used;
		public BaseKey key;
		public GameObject turnOn;
		public GameObject turnOff;
		public UnityEvent triggerEvent;
	}
	public bool onLoadOnly;
	
	public CutsceneStage[] stages;
	
	// Use this for initialization
	private void Start () {
		if(onLoadOnly)
		{
			check();
		}
	}

	// Update is called once per frame
	void Update () {
		if(!onLoadOnly)
		{
			check();
		}
	}

	/// <summary>
	/// Differs from check only in passing true to IsUnlocked; stages already marked used by either
	/// method are not redone.
	/// </summary>
	public void ForceCheck()
	{
		bool keysMet = false;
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
				else if(stages[i].key == null || stages[i].key.IsUnlocked(true))
				{
					if(!stages[i].used)
					{	
						if(stages[i].turnOff != null)
						{
							stages[i].turnOff.SetActive(false);
						}
						
						if(stages[i].turnOn != null)
						{
							stages[i].turnOn.SetActive(true);
						}
						if(stages[i].triggerEvent != null)
						{
							stages[i].triggerEvent.Invoke();
						}
						
						
						stages[i].used = true;
					}
					keysMet = true;
				}
			}
		}
	}

	private void check()
	{
		bool keysMet = false;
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
				else if(stages[i].key == null || stages[i].key.IsUnlocked())
				{
					if(!stages[i].used)
					{	
						if(stages[i].turnOff != null)
						{
							stages[i].turnOff.SetActive(false);
						}
						
						if(stages[i].turnOn != null)
						{
							stages[i].turnOn.SetActive(true);
						}
						if(stages[i].triggerEvent != null)
						{
							stages[i].triggerEvent.Invoke();
						}
						
						
						stages[i].used = true;
					}
					keysMet = true;
				}
			}
		}
	}
}
