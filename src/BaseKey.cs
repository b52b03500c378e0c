/*
 * Holds one boolean key state and mirrors it into the save data under uniqueId. It loads the state
 * on Awake and writes it on each Unlock or Lock; an empty uniqueId keeps the key out of the save.
 */
using UnityEngine;

public class BaseKey : MonoBehaviour
{

	public string uniqueId;

	public bool active;

	public bool saveGameOnChange;

	private void Awake()
	{
		loadState();
	}

    protected virtual void saveState()
	{
		if(uniqueId != "")
		    GameSave.GetSaveData().SetKeyState(uniqueId, active, saveGameOnChange);
	}
	protected virtual void loadState()
	{
		if(uniqueId != "")
		{
            if (GameSave.GetSaveData().IsKeyUnlocked(uniqueId))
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
	}

	public virtual void Unlock()
	{
		active = true;
		saveState();
	}

	public virtual void Lock()
	{
		active = false;
		saveState();
	}

	public bool IsUnlocked()
	{
		return active;
	}
	 public bool IsLocked()
    {
		return !active;
    }

	/// <summary>
	/// This overload reloads from the save data before returning active, whatever forceLoad is.
	/// </summary>
	public bool IsUnlocked(bool forceLoad)
    {
		loadState();
		return active;
    }

	public virtual bool NeverHasId()
	{
		return false;
	}
}
