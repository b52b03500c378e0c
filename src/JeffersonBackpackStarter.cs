/*
 * Shows the companion's first jump onto the player. The save must hold the "drop_trinket_teddy"
 * key, and then the speech wakes it and the speech's end launches the arc. On landing it hides,
 * shows dropOff, knocks the player down, turns on the worn backpack, shakes the screen and
 * restores its starting transform. If the backpack is already on at scene start, Start jumps
 * straight to that finished state.
 */
using UnityEngine;

public class JeffersonBackpackStarter : MonoBehaviour
{
	public GameObject npcText;
	public GameObject dropOff;

	Animator anim;
	bool isAwake;

	bool moveToPlayer;
	Vector3 startPos;

	DynamicBone dBone;

	Quaternion startRotation;
	Vector3 startScale;

	public AnimationCurve distCurve;
	public AnimationCurve heightCurve;
	public AnimationCurve scaleCurve;
	public float maxTransitionTime;
	private float transitionTimer;
    void Start()
    {
        anim = GetComponent<Animator>();

		startRotation = transform.rotation;
		startScale = transform.localScale;

		dBone = GetComponent<DynamicBone>();
		if (dBone)
		{
			dBone.enabled = false;
		}

		if (JeffersonBackpack.backpackOn)
		{
			if (npcText)
			{
				npcText.SetActive(false);
			}
			gameObject.SetActive(false);
			if (dropOff)
			{
				dropOff.SetActive(true);
			}
		}
	}

	// Update is called once per frame
	void Update()
    {
		if (moveToPlayer)
		{
			updateTransition();
		}

		if (isAwake)
		{
			Vector3 lookDir = transform.position - PlayerGlobal.instance.transform.position;
			// The extra 90 degrees turns the model a quarter turn from the direction pointing away
			// from the player.
			float angle = Mathf.Atan2(lookDir.normalized.x, lookDir.normalized.z) * Mathf.Rad2Deg + 90f;
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0f, angle, 0f), Time.deltaTime * 2.0f);
		}
	}

	bool canUse()
	{
		return GameSave.GetSaveData().IsKeyUnlocked("drop_trinket_teddy");
	}

	public void SpeechStarted()
	{
		if (canUse())
		{
			isAwake = true;
			anim.SetTrigger("wake");
		}
	}

	public void SpeechComplete()
	{
		Debug.Log("BACKPACK: " + canUse());
		if (canUse())
		{
			startTransition();
		}
	}

	void startTransition()
	{
		if (npcText)
		{
			npcText.SetActive(false);

		}
		transitionTimer = 0f;
		moveToPlayer = true;
		startPos = transform.position;
		anim.SetTrigger("jump");
		SoundEngine.Event("JeffersonJump", gameObject);
		if (dBone)
		{
			dBone.enabled = true;
		}
	}

	void endTransition()
	{
		moveToPlayer = false;

		gameObject.SetActive(false);
		if (dropOff)
		{
			dropOff.SetActive(true);
		}
		PlayerGlobal.instance.KnockDown();

		if (JeffersonBackpack.instance)
		{
			JeffersonBackpack.instance.TurnOn();
		}
		ScreenShake.Shake(5f, 5, 12f);

		// Restoring position, rotation and scale means the object starts from its placed pose if
		// it is activated again.
		transform.position = startPos;
		transform.rotation = startRotation;
		transform.localScale = startScale;
	}

	void updateTransition()
	{
		transitionTimer += Time.deltaTime / maxTransitionTime;

		if (transitionTimer >= 1f)
		{
			endTransition();
			return;
		}

		Vector3 heightOffset = Vector3.Lerp(Vector3.zero, Vector3.up * 8f, heightCurve.Evaluate(transitionTimer));
		// The end point is the player's position, read again each frame, so the arc follows a
		// moving player.
		transform.position = heightOffset + Vector3.Lerp(startPos, PlayerGlobal.instance.transform.position, distCurve.Evaluate(transitionTimer));
		transform.localScale = Vector3.one * scaleCurve.Evaluate(transitionTimer);
	}
}
