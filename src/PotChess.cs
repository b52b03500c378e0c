/*
 * A board of pots. Every pot under it reports to it when smashed; once requiredCount of them lie
 * smashed at the same time, the board unlocks and its smashed pots stay broken.
 */
using System.Collections.Generic;
using UnityEngine;

public class PotChess : BaseKey
{
	public int requiredCount;

	List<BrokenHealPot> smashedList = new List<BrokenHealPot>();

	void Start()
	{
		Pot[] pots = GetComponentsInChildren<Pot>();
		for (int i = 0; i < pots.Length; i++)
		{
			pots[i].SetChessBoard(this);
		}

		if (requiredCount <= 0)
			requiredCount = pots.Length;
	}

	public void AddSmashed(BrokenHealPot pot)
	{
		if (!smashedList.Contains(pot))
			smashedList.Add(pot);

		checkBoard();
	}

	void Update()
	{
		// A pot that healed has destroyed its BrokenHealPot.
		for (int i = smashedList.Count - 1; i >= 0; i--)
		{
			if (smashedList[i] == null)
				smashedList.RemoveAt(i);
		}
	}

	void checkBoard()
	{
		if (IsUnlocked())
			return;

		int count = 0;
		for (int i = 0; i < smashedList.Count; i++)
		{
			if (smashedList[i] != null)
				count++;
		}

		if (count >= requiredCount)
		{
			for (int i = 0; i < smashedList.Count; i++)
			{
				if (smashedList[i] != null)
					smashedList[i].canHeal = false;
			}

			Unlock();
		}
	}
}
