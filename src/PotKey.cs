/*
 * Pots that share a keyId count their smashes in one static table, which counter keys read. A
 * value of 100 marks the whole group as done, and pots of a done group destroy themselves on
 * Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class PotKey : Pot
{
    public string breakSound = "KeyPotBreak";
    public string keyId;
	/// <summary>
	/// The table is shared by every PotKey and subclass, and an entry appears only on its first
	/// Smash.
	/// </summary>
	static Dictionary<string, int> smashList = new Dictionary<string, int> ();
    

    public static void ResetAll()
    {
		smashList.Clear ();
    }

	protected override void Start ()
	{
		base.Start ();
		// A starting pot resets its group's count to 0 unless the group is done.
		if (GetSmashCount (keyId) >= 100) {
			Destroy (gameObject);
			return;
		}
		// ResetSmash ignores ids that are not yet in the table.
		ResetSmash (keyId);
        
	}

    public static void Smash(string id)
    {
		Debug.Log ("Inc counter");
		if (!smashList.ContainsKey (id))
			smashList.Add (id, 0);
		smashList [id]++;
		GameTools.WaitFrames (3);
    }

	public static void UnSmash(string id)
	{
		if (smashList.ContainsKey (id))
			smashList [id]--;
	}

    public static int GetSmashCount(string id)
    {
		if(smashList.ContainsKey(id))
			return smashList[id];
		return 0;
    }

	public static void SmashedAll(string id)
	{
		if (smashList.ContainsKey (id)) {
			// Only existing entries are set, so an id that was never smashed stays absent.
			smashList [id] = 100;
		}
	}

	public static void ResetSmash(string id)
	{
		if (smashList.ContainsKey (id))
			smashList [id] = 0;
	}

	protected override void smashedPot ()
	{
		Smash (keyId);
        SoundEngine.Event(breakSound, gameObject);
	}

	protected override void checkHealer (GameObject smashed)
	{
		BrokenHealPot tmp = smashed.GetComponent<BrokenHealPot>();
        if (tmp != null)
        {
			tmp.transform.SetParent (transform.parent);
            // The broken pot is moved under this pot's parent and given the key and the original
            // pose.
            tmp.Init(keyId, startPos, startRot);
        }
	}
}
