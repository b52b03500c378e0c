/*
 * Becomes active when the saved count under uniqueId plus the number of unlocked otherKeys reaches
 * requiredCount. For example, a count of 2 plus one unlocked other key meets a requiredCount of 3.
 * Its state is never written back, and is recomputed on Awake and, with updateEachFrame, every
 * physics step.
 */
using UnityEngine;

public class CounterKey : BaseKey
{
	int currentCount;
	public string[] otherKeys;

	public int requiredCount;

	public bool updateEachFrame;


	void checkKey()
	{
		currentCount = 0;
		if (uniqueId != "")
		{
			currentCount = GameSave.GetSaveData().GetCountKey(uniqueId);
		}
		for (int i = 0; i < otherKeys.Length; i++)
		{
			if (otherKeys[i] != "")
			{
				if (GameSave.GetSaveData().IsKeyUnlocked(otherKeys[i]))
				{
					currentCount++;
				}
			}
		}
	}



	private void FixedUpdate()
	{
		if (updateEachFrame)
		{
			loadState();
		}
	}

    protected override void saveState()
	{

	}

	protected override void loadState()
	{
		checkKey();
		if(currentCount >= requiredCount)
		{
			if (IsLocked())
			{
				active = true;
			}
		}
		else
		{
			if (IsUnlocked())
			{
				active = false;
			}
		}
	}

	public void IncreaseAndWriteKey()
	{
		if (uniqueId != "")
		{
			GameSave.GetSaveData().IncreaseCountKey(uniqueId, 1);
		}
	}
}
