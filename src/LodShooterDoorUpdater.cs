/*
 * Starts a phase on Anim_SpawnShooterDoor that activates shooterDoors one by one, 2 seconds apart.
 * Each door is told which side of the camera's right axis it is on. When the index wraps to 0,
 * Update ends the phase.
 */
using UnityEngine;

public class LodShooterDoorUpdater : MonoBehaviour
{
	public GameObject[] deactivateThese;

	private int shooterDoorIndex;

	public ShooterDoor[] shooterDoors;

	private bool shooterDoorsPhase;

	private float shooterDoorsTimer;

	private const float shooterDoorTimeBetweenShots = 2f;

	private void spawnShooterDoor()
	{
		if (PlayerGlobal.instance == null)
		{
			return;
		}
		for (int i = 0; i < deactivateThese.Length; i++)
		{
			if (deactivateThese[i])
			{
				deactivateThese[i].SetActive(value: false);
			}
		}
		if (shooterDoorIndex < shooterDoors.Length)
		{
			Vector3 vector = shooterDoors[shooterDoorIndex].transform.position - PlayerGlobal.instance.transform.position;
			vector.Normalize();
			// A negative dot means the door lies left of PostprocessingControl's right axis as
			// seen from the player.
			float dotLeftRight = Vector3.Dot(PostprocessingControl.instance.transform.right, vector);
			shooterDoors[shooterDoorIndex].SetSide(dotLeftRight < 0f);
			vector.y = 0f;
			shooterDoors[shooterDoorIndex].gameObject.SetActive(value: true);
			shooterDoors[shooterDoorIndex].DelayShoot();
		}
		// With 3 doors, the first call spawns index 0, timers spawn 1 and 2 at 2 s and 4 s, and
		// the wrap to 0 makes the next Update stop.
		shooterDoorIndex++;
		if (shooterDoorIndex >= shooterDoors.Length)
		{
			shooterDoorIndex = 0;
		}
	}

	public void Anim_SpawnShooterDoor()
	{
		spawnShooterDoor();
		shooterDoorsTimer = 2f;
		shooterDoorsPhase = true;
	}

	/// <summary>
	/// Destroys every door and this updater.
	/// </summary>
	public void StopAll()
	{
		for (int i = 0; i < shooterDoors.Length; i++)
		{
			shooterDoors[i].ForceDestroy();
			Object.Destroy(shooterDoors[i].gameObject);
		}
		Object.Destroy(base.gameObject);
	}

	private void Update()
	{
		if (!shooterDoorsPhase)
		{
			return;
		}
		// Index 0 here means the sequence has wrapped. With a single door, the phase ends right
		// after it spawns.
		if (shooterDoorIndex >= shooterDoors.Length || shooterDoorIndex == 0)
		{
			stopShooterDoors();
		}
		else
		{
			if (!(shooterDoorsTimer > 0f))
			{
				return;
			}
			shooterDoorsTimer -= Time.deltaTime;
			if (shooterDoorsTimer <= 0f)
			{
				spawnShooterDoor();
				shooterDoorsTimer = 2f;
			}
		}
	}

	private void stopShooterDoors()
	{
		shooterDoorsPhase = false;
		shooterDoorIndex = 0;
		shooterDoorsTimer = 0f;
	}
}
