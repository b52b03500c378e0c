/*
 * Runs a shell game. StartParty hides a ghost in a random child pot, and Update flies the ghost
 * there, then shuffles the pots among their starting positions several times. Smashed judges the
 * player's pick: a right pick raises the level and restarts, and passing the last level wins. A
 * wrong pick locks the start key and drops back to level 0. After a win or a loss the ghost flies
 * home, and only then is the party ended and the save key and speech updated.
 */
using UnityEngine;

public class PotParty : MonoBehaviour
{
	public GameObject ghost;
	public AnimationCurve ghostHeightCurve;
	public float timePerGhostMove = 1f;
	float maxHeight = 12f;

	PartyPot[] potList;
	Vector3[] positionList;

	int hiddenIndex;

	PartyPot selectedPot;
	float shiftTween;

	int moveCount;
	int level;
	bool partyActive = false;
	float ghostTween;
	Vector3 ghostStart;

	float mixTween;
	/// <summary>
	/// maxMixTime and moveCountsPerLevel are both indexed by level, so each needs one entry per
	/// level. level wraps to 0 once it reaches maxMixTime.Length.
	/// </summary>
	public float[] maxMixTime;
	public int[] moveCountsPerLevel;
	bool canSmash = true;

	Vector3[] swapPos;
	int[] intList;
	Vector3[] mixStartPos;
	bool doMix;

	float restartTimer;

	StringKey startKey;
	Vector3 startPosition;
	public NPCCharacter speech;

	void Start ()
	{
		potList = GetComponentsInChildren<PartyPot> ();
		positionList = new Vector3[potList.Length];
		for (int i = 0; i < positionList.Length; i++) {
			positionList [i] = potList [i].transform.position;
		}
		startKey = GetComponent<StringKey> ();
		startPosition = transform.position;
	}

	void Update ()
	{
		if (partyActive) {
            
			if (ghostTween < 1f) {
				ghostTween += Time.deltaTime / timePerGhostMove;
				if (ghostTween >= 1f) {
					// The pot list is re-read from the children each time a ghost flight ends.
					potList = GetComponentsInChildren<PartyPot> ();
					if (resetting) {
						resetting = false;
						partyActive = false;
						GameSave.currentSave.SetKeyState ("pot_party_repeat", true, false);
						speech.SetCanTrigger (true);
						if (won) {
							speech.Trigger ();
						}
					}
				}
			} else {
                
				// When the flight finishes, the ghost hides and the first mix starts; doMix stops
				// it from starting again.
				if (!doMix) {
					ghost.SetActive (false);
					startMix ();
				}
			}
			if (resetting) {
				move (startPosition);
			} else {
				if (selectedPot != null) {
					move (selectedPot.transform.position);
				}
			}
            
			if (doMix) {
				// Each mix lasts maxMixTime[level] seconds. The pots move from where the last mix
				// left them to a shuffled slot in positionList, lifted by the height curve.
				// Vector3.Lerp clamps, so once mixTween passes 1 the pots rest on their slots.
				mixTween += Time.deltaTime / maxMixTime [level];
				Vector3 heightOffset = Vector3.up * ghostHeightCurve.Evaluate (mixTween) * maxHeight;
				for(int i = 0; i < potList.Length; i++) {
					temp = Vector3.Lerp (mixStartPos [i], positionList [intList [i]], mixTween);
					potList [i].transform.position = temp + heightOffset;
                    
					potList [i].UpdateStartPos ();
				}

				// The next mix starts at mixTween 1.1, which leaves a pause of a tenth of the mix
				// time. A round makes moveCountsPerLevel[level] + 1 mixes, so 3 gives 4.
				if (moveCount > 0 && mixTween >= 1.1f) {
					moveCount--;

					startMix ();
				}

				if (mixTween >= 1.1f && moveCount <= 0) {
					canSmash = true;
				}
			}
		} else {
			if (restartTimer > 0f) {
				restartTimer -= Time.deltaTime;
				if (restartTimer <= 0f) {
					StartParty ();
				}
			}
			// While idle, an unlocked start key begins a round on every frame it is checked, but
			// StartParty returns at once after a win.
			if (startKey.IsUnlocked ()) {
				StartParty ();
			}
		}
	}

	Vector3 oldPos;
	Vector3 temp;

	void move (Vector3 targetPos)
	{
		// The ghost travels from ghostStart to one unit above the target and arcs up by the height
		// curve times 12.
		Vector3 pos = Vector3.Lerp (ghostStart, targetPos + Vector3.up, ghostTween);
		float ghostHeight = ghostHeightCurve.Evaluate (ghostTween);
		ghost.transform.position = pos + (Vector3.up * ghostHeight * maxHeight);

		// Turns the ghost gradually toward the direction it moved since the last frame.
		ghost.transform.forward = Vector3.Lerp (ghost.transform.forward, (ghost.transform.position - oldPos).normalized, Time.deltaTime * 5f);

		// This works out to 1 + height, so the scale is 1 at a curve value of 0 and 2 at a value
		// of 1.
		float size = (0.5f + ghostHeight * 0.5f) * 2f;
		ghost.transform.localScale = new Vector3 (size, size, size);
		oldPos = ghost.transform.position;
	}

	void OnDrawGizmos ()
	{
	}

	void startMix ()
	{
		doMix = true;
		mixTween = 0f;
		generateRandomList ();

		mixStartPos = new Vector3[potList.Length];
		for (int i = 0; i < potList.Length; i++) {
			mixStartPos [i] = potList [i].transform.position;
		}
	}

	void generateRandomList ()
	{
		intList = new int[8];

		for (int i = 0; i < intList.Length; i++) {
			intList [i] = i;
		}

		intList = shuffle (intList);
	}

	public void StartParty ()
	{
		if (won)
			return;
        
		speech.SetCanTrigger (false);

		Debug.Log ("StartParty");
		moveCount = moveCountsPerLevel [level];
		canSmash = false;
		partyActive = true;
		ghostTween = 0f;
		ghostStart = ghost.transform.position;
		doMix = false;
		potList = GetComponentsInChildren<PartyPot> ();
		// selectedPot is the pot the player must smash.
		hiddenIndex = Random.Range (0, potList.Length);
		selectedPot = potList [hiddenIndex];
	}


	void reset ()
	{
		resetting = true;
		Debug.Log ("RESET");
		moveCount = 0;
		canSmash = false;
		partyActive = true;
		ghostTween = 0f;
		ghostStart = ghost.transform.position;
		doMix = false;
		// With selectedPot null and resetting set, Update flies the ghost back to startPosition.
		selectedPot = null;
	}

	bool resetting;

	bool won;

	public void Smashed (PartyPot pot)
	{
		canSmash = false;

		ghost.SetActive (true);
		partyActive = false;
		if (potList != null) {
			Debug.Log ("Smash signal");
			if (selectedPot == pot) {
				Debug.Log ("WIN");
				level++;

				//If they win every level
				if (level >= maxMixTime.Length) {
					//Start at the beginning
					level = 0;

					Debug.Log ("YOU WON THE GAME");
					reset ();
					GameSave.currentSave.SetKeyState ("pot_party_win", true, false);
					won = true;
				} else {
					// The next level starts after half a second.
					restartTimer = 0.5f;
				}
			} else {
				// Smashes made while the ghost is flying home are ignored.
				if(!resetting)
				{
					Debug.Log ("FAIL");
					level = 0;
					startKey.Lock ();
					reset ();
				}
			}
		}
	}

	int[] shuffle (int[] list)
	{
		int i = list.Length;

		while (i > 0) {
			i--;
			int index = Random.Range (0, i + 1);
			int temp = list [index];
			list [index] = list [i];
			list [i] = temp;
		}

		return list;
	}

	public bool CanSmash ()
	{
		return canSmash;
	}

	void OnDisable ()
	{
		level = 0;
		partyActive = false;
		ghostTween = 0f;
		doMix = false;
	}
}
