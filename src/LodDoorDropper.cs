/*
 * Waits for the child ShortcutDoor to open, then plays the drop once. While dropping, the door
 * jitters randomly and the camera focus eases in. Anim_Slam releases the focus, flashes the screen
 * and enables doorTrigger. Anim_DidAbsorb stops the jitter.
 */
using Cinemachine;
using UnityEngine;

public class LodDoorDropper : MonoBehaviour
{
	private ShortcutDoor internalDoor;

	private Animator anim;

	private bool didDrop;

	private bool isDropping;

	public float maxShake;

	private CameraFocusObject camFocus;

	private bool focus;

	public AnimationCurve curve;

	private float tween;

	private Vector3 shakePos;

	public GameObject doorTrigger;

	private void Start()
	{
		internalDoor = GetComponentInChildren<ShortcutDoor>();
		anim = GetComponent<Animator>();
		camFocus = GetComponent<CameraFocusObject>();
	}

	private void Update()
	{
		if (!didDrop && internalDoor.IsOpen())
		{
			drop();
		}
		// Focus rises along the curve to at most half strength over about a second, then decays at
		// 2 per second once released and is clamped at 0.
		if (focus)
		{
			if (tween < 1f)
			{
				tween += Time.deltaTime * 1f;
				camFocus.strength = curve.Evaluate(tween) * 0.5f;
			}
		}
		else
		{
			if (camFocus.strength > 0f)
			{
				camFocus.strength -= Time.deltaTime * 2f;
			}
			if (camFocus.strength < 0f)
			{
				camFocus.strength = 0f;
			}
		}
		if (isDropping)
		{
			// A new random offset within ±maxShake on each axis every frame. When not dropping,
			// the local position is forced to zero every frame.
			shakePos.x = Random.Range(0f - maxShake, maxShake);
			shakePos.y = Random.Range(0f - maxShake, maxShake);
			shakePos.z = Random.Range(0f - maxShake, maxShake);
			internalDoor.transform.localPosition = shakePos;
		}
		else
		{
			shakePos = Vector3.zero;
			internalDoor.transform.localPosition = shakePos;
		}
	}

	private void drop()
	{
		isDropping = true;
		didDrop = true;
		focus = true;
		anim.SetTrigger("drop");
	}

	public void Anim_Slam()
	{
		SoundEngine.Event("Lord_TravelDoorLand", base.gameObject);
		Debug.Log("Drop Slam");
		ScreenShake.ShakeXY(4f, 14f, 20);
		ScreenFade.instance.SetColor(new Color(1f, 1f, 1f, 0.5f), useAdditive: false);
		ScreenFade.instance.FadeIn(0.5f, startFaded: true);
		if (doorTrigger)
		{
			doorTrigger.SetActive(value: true);
		}
		focus = false;
	}

	public void Anim_DidAbsorb()
	{
		isDropping = false;
	}
}
