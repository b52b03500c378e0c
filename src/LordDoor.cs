/*
 * Teleports the player from this door to targetDoor. On entry it pauses input, fades out and walks
 * the player into the door. When the fade ends it moves the player to the target's spawn point,
 * snaps the camera and fades in while walking away from the target. It then restores input and
 * releases the fade override. The whole sequence stays on the source door.
 */
using Cinemachine;
using UnityEngine;

public class LordDoor : MonoBehaviour
{
	public LordDoor targetDoor;

	public LordDoorRoom room;

	public Color fadeColor = Color.black;

	public float fadeOutTime = 0.5f;

	public float fadeInTime = 0.5f;

	private bool triggered;

	private Transform spawnPoint;

	private Vector3 direction;

	private bool endingTransition;

	private PlayerInputControl player;

	private PlayerMovementControl playerMovement;

	private InterpolateMovement interpMove;

	public Vector3 GetSpawnPos()
	{
		return spawnPoint.position;
	}

	private void Start()
	{
		if (base.transform.childCount > 0)
		{
			spawnPoint = base.transform.GetChild(0);
			// The first child is the spawn point. The direction runs horizontally from it toward
			// the door, so walking along it enters the door. Without a child, the direction stays
			// zero.
			direction = base.transform.position - spawnPoint.position;
			direction.y = 0f;
			direction.Normalize();
		}
		player = PlayerGlobal.instance.gameObject.GetComponent<PlayerInputControl>();
		playerMovement = PlayerGlobal.instance.GetComponent<PlayerMovementControl>();
		interpMove = PlayerGlobal.instance.GetComponent<InterpolateMovement>();
	}

	public Vector3 GetDirection()
	{
		return direction;
	}

	private void OnTriggerEnter(Collider col)
	{
		// triggered blocks re-entry until the teleport.
		if (!triggered && col.CompareTag("Player") && player != null)
		{
			player.PauseInput(pause: true);
			Debug.Log("Hit door: " + base.name);
			triggered = true;
			moveToNextDoor();
		}
	}

	private void moveToNextDoor()
	{
		ScreenFade.instance.SetOverrideFade(fade: true);
		ScreenFade.instance.SetColor(fadeColor, useAdditive: false);
		ScreenFade.instance.FadeOut(fadeOutTime, startFaded: true);
	}

	private void Update()
	{
		if (triggered)
		{
			if (!ScreenFade.instance.IsFading())
			{
				teleport();
			}
			else
			{
				playerMovement.TakeMovementInput(direction);
			}
		}
		// Exit walk uses the target door's direction reversed, driving the player out of the
		// target.
		if (endingTransition)
		{
			if (!ScreenFade.instance.IsFading())
			{
				returnControl();
			}
			else
			{
				playerMovement.TakeMovementInput(-targetDoor.GetDirection());
			}
		}
	}

	private void returnControl()
	{
		Debug.Log("RETURN CONTROL");
		endingTransition = false;
		if (player != null)
		{
			player.PauseInput(pause: false);
		}
		ScreenFade.instance.SetOverrideFade(fade: false);
	}

	private void teleport()
	{
		if (targetDoor != null)
		{
			triggered = false;
			endingTransition = true;
			_ = targetDoor.GetSpawnPos() - PlayerGlobal.instance.transform.position;
			// Order: move the player, snap the camera instantly, force the interpolation update,
			// then fade in.
			PlayerGlobal.instance.transform.position = targetDoor.GetSpawnPos();
			CameraMovementControl.instance.SetPosition(PlayerGlobal.instance.transform.position, instant: true);
			interpMove.ForceUpdate();
			ScreenFade.instance.FadeIn(fadeInTime, startFaded: true);
		}
	}

	public Vector3 GetSpawnPoint()
	{
		return spawnPoint.position;
	}
}
