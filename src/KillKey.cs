/*
 * A key that unlocks once every listed enemy is missing or no longer alive and delay seconds have
 * then passed. Start optionally lays out one lock icon per enemy in a grid. Update recounts living
 * enemies each frame and smashes icons in order until the icon count catches up with the deaths.
 * Unlocking smashes any icons left.
 */
using UnityEngine;

public class KillKey : BaseKey {
	
	public AI_Brain[] enemies;
	
	int oldLivingCount;
	int livingCount;
	public float delay;
	
	public bool dontRespawnEnemies;
	
	int smashIndex;
	
	public GameObject lockPrefab;
	public float iconDist = 0.5f;
	
	public int gridColumns;
	GameObject[] locks;
	
	private void Start()
	{		
		// A key already unlocked per IsUnlocked(true) skips counting and icons. It hides its
		// enemies only when dontRespawnEnemies is set.
		if(IsUnlocked(true))
		{
			if(dontRespawnEnemies)
			{
				for(int i=0; i<enemies.Length; i++)
				{
					enemies[i].gameObject.SetActive(false);
				}
			}
			return;
		}
		
		for(int i=0; i<enemies.Length; i++)
		{
			if(enemies[i] != null)
				livingCount++;
		}
		
		oldLivingCount = livingCount;
		
		Debug.Log("oldLivingCount: " + oldLivingCount + " livingCount: " + livingCount);

		if(gridColumns > 0)
			generateGrid();
	}
	
	private void Update()
	{
		if(IsLocked())
		{
			if(allEnemiesDead())
			{
				if(delay <= 0)
				{
					Unlock();
					killAllLockIcons();
				}
				else
					delay -= Time.deltaTime;
			}
			
			// oldLivingCount drops by one per frame, so several deaths in one frame are shown over
			// the following frames.
			if(oldLivingCount > livingCount)
			{	
				if(locks != null && locks.Length > smashIndex && locks[smashIndex])
				{
					locks[smashIndex].transform.GetChild(0).gameObject.SetActive(true);
					MeshRenderer r = locks[smashIndex].GetComponent<MeshRenderer>();
					if(r)
						r.enabled = false;
					smashIndex++;
				}
				oldLivingCount--;
	    	}
	    }
	}
	
	void killAllLockIcons()
	{
		if(locks != null)
		{
			for(int i=0; i<locks.Length; i++)
			{
				if(locks[i] != null && locks[i].transform != null && locks[i].transform.childCount > 0)
				{
					MeshRenderer r = locks[i].GetComponent<MeshRenderer>();
					if(r && r.enabled)
					{
						r.enabled = false;
						locks[i].transform.GetChild(0).gameObject.SetActive(true);
					}
				}
			}
		}
	}
	
	bool allEnemiesDead(){
		
		livingCount = 0;
		for(int i=0; i<enemies.Length; i++)
		{
			if(enemies[i] != null && enemies[i].IsAlive())
				livingCount++;
		}
		
		return (livingCount <= 0);
			
    }
    
    void generateGrid()
    {
    	if(lockPrefab == null)
    		return;
    			
    	// For 7 enemies, 3 columns and iconDist 0.5, rest is 1. Six icons fill two rows at z 0.5,
    	// 0 and -0.5, at heights 0.75 and 1.25. The leftover icon sits centered at z 0 on a third
    	// row at 1.75.
    	int rest = enemies.Length % gridColumns;
    	
    	locks = new GameObject[enemies.Length];
    	int index = 0;
    	int column = 0;
    	
    	float xOff = iconDist*(gridColumns*0.5f) - iconDist*0.5f;
    	float yOff = iconDist*1.5f;
    	
    	int i=0;
    	for(; i<locks.Length-rest; i++)
    	{
    		if(column >= gridColumns)
    		{
    			column = 0;
    			index++;
		    }
    		
    		locks[i] = Instantiate(lockPrefab, transform);
    		locks[i].transform.localPosition = new Vector3(0f, yOff + iconDist*index, xOff - iconDist*column);
    		
    		column++;
    	}
    	
    	xOff = iconDist*(rest*0.5f) - iconDist*0.5f;

    	for(; i<locks.Length; i++)
    	{
    		// column carries over from the first loop, so the remainder starts on a new row.
    		if(column >= rest)
    		{
    			column = 0;
    			index++;
		    }
    		
    		locks[i] = Instantiate(lockPrefab, transform);
    		locks[i].transform.localPosition = new Vector3(0f, yOff + iconDist*index, xOff - iconDist*column);
    		
    		column++;
    	}
    }
}
