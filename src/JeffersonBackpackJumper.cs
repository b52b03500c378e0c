/*
 * Shows the companion leaving the player. The model stays hidden and inert until its speech ends.
 * It then appears at the player, switches off the worn backpack and arcs to targetJumpTransform.
 * During the jump updateTransition advances a 0–1 timer and reads three curves for travel, height
 * and scale. At 1, endTransition hides the jumper or deactivateObject, shows a splash and
 * activates the listed objects.
 */
using UnityEngine;

public class JeffersonBackpackJumper : MonoBehaviour
{
	public GameObject npcText;

	public Transform targetJumpTransform;
	public GameObject splash;
	public GameObject splashPrefab;
	public GameObject[] activateObject;
	public GameObject deactivateObject;

	Animator anim;
	bool isAwake;

	bool moveToTarget;
	Vector3 startPos;

	DynamicBone dBone;
	public Renderer[] renderers;

	public AnimationCurve distCurve;
	public AnimationCurve heightCurve;
	public AnimationCurve scaleCurve;
	public float maxTransitionTime;
	private float transitionTimer;

	Vector3 targetPos;
	void turnOn()
	{	
		anim.enabled = true;
		if (dBone) dBone.enabled = true;
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = true;
		}
	}
	void Start()
    {
        anim = GetComponent<Animator>();
		anim.enabled = false;
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = false;
		}
		dBone = GetComponent<DynamicBone>();
		if (dBone)
		{
			dBone.enabled = false;
		}
	}

	/// <summary>
	/// Hides the model again each time the object is enabled, so it only shows once SpeechComplete
	/// calls turnOn.
	/// </summary>
	private void OnEnable()
	{
		if (anim)
			anim.enabled = false;

		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = false;
		}

		if (dBone) dBone.enabled = false;
	}

	// Update is called once per frame
	void Update()
    {
		if (moveToTarget)
		{
			updateTransition();
		}

		if (isAwake)
		{
			Vector3 lookDir = transform.position - PlayerGlobal.instance.transform.position;
			// Yaw follows the direction from the player to this object, and the deltaTime * 2
			// factor eases the turn over several frames.
			float angle = Mathf.Atan2(lookDir.normalized.x, lookDir.normalized.z) * Mathf.Rad2Deg;
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0f, angle, 0f), Time.deltaTime * 2.0f);
		}
	}

	bool canUse()
	{
		return true;
	}

	public void SpeechStarted()
	{
		isAwake = true;
		// Clears the worn backpack's automatic line so it does not talk over this speech.
		JeffersonBackpack.instance.ClearText();
	}

	public void SpeechComplete()
	{
		if (canUse())
		{
			turnOn();
			transform.position = PlayerGlobal.instance.transform.position;
			if (JeffersonBackpack.instance)
			{
				JeffersonBackpack.instance.TurnOff();
			}
			startTransition(targetJumpTransform.position);
		}
	}

	void startTransition(Vector3 target)
	{
		targetPos = target;
		if (npcText)
		{
			npcText.SetActive(false);

		}
		transitionTimer = 0f;
		moveToTarget = true;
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
		moveToTarget = false;

		if (deactivateObject)
		{
			deactivateObject.SetActive(false);
		}
		else
		{
			gameObject.SetActive(false);
		}

		SoundEngine.Event("GeneralSplash", gameObject);
		if (splash)
		{
			splash.SetActive(true);
		}
		else if (splashPrefab)
		{
			Instantiate(splashPrefab, targetJumpTransform.position, Quaternion.identity);
		}
		for (int i = 0; i < activateObject.Length; i++)
		{
			if (activateObject[i])
			{
				activateObject[i].SetActive(true);
			}
		}
	}

	void updateTransition()
	{
		// Progress from 0 to 1: with maxTransitionTime 2, one second in gives 0.5.
		transitionTimer += Time.deltaTime / maxTransitionTime;

		if (transitionTimer >= 1f)
		{
			endTransition();
			return;
		}

		// heightCurve lifts the straight path by up to 8 units; a curve that is 0 at both ends
		// lands exactly on the target.
		Vector3 heightOffset = Vector3.Lerp(Vector3.zero, Vector3.up * 8f, heightCurve.Evaluate(transitionTimer));
		transform.position = heightOffset + Vector3.Lerp(startPos, targetPos, distCurve.Evaluate(transitionTimer));
		transform.localScale = Vector3.one * scaleCurve.Evaluate(transitionTimer);
	}
}
