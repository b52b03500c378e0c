/*
 * Runs a door that opens through its ShortcutDoor on its first Update and then attacks in one of
 * two ways. With a missilePrefab, Shoot starts a 5-second window that fires a missile every 0.75
 * s, with the first one delayed by an extra offset. The door then closes and is hidden 1.5 s
 * later. Without one, Shoot closes the door, throws a random prefab at the player, flashes that
 * object's glow and hides 1.5 s later. DelayShoot schedules Shoot after a given wait.
 */
using UnityEngine;

public class ShooterDoor : MonoBehaviour
{
	public Transform flipRoot;
	ShortcutDoor mainDoor;

	public GameObject[] throwPrefabs;

	float destroyTimer = 0;

	float maxMissileTime = 5;
	float timeBetweenMissiles = 0.75f;

	bool begin = false;

	float missileTimer = 0;

	GameObject lastThrown;

	Color potGlowColor = Color.white;
	public Color potStandardGlowColor;

	float offset;
	float trackingTime;

	MeshRenderer potMesh;
	float potMeshGlowTime = 0;

	float shootDelay = 0;
	float shootMissileTimer = 0;

	public GameObject missilePrefab;

	bool side;

	void Start()
	{
		mainDoor = GetComponent<ShortcutDoor>();
	}

	Vector3 normalScale = new Vector3(1,1,1);
	Vector3 flipScale = new Vector3(-1,1,1);

	void Update()
	{
		if (potMeshGlowTime > 0 && potMesh != null)
		{
			// The glow fades from 1 to 0 in half a second. A potStandardGlowColor with alpha above
			// zero replaces the grey fade with a black base and fixed emission.
			potGlowColor.r = potGlowColor.g = potGlowColor.b = potMeshGlowTime;
			if (potStandardGlowColor.a <= 0)
			{
				potMesh.material.SetColor("_EmissionColor", potGlowColor * 2);
			}
			else
			{
				potMesh.material.SetColor("_Color", potStandardGlowColor * 0);
				potMesh.material.SetColor("_EmissionColor", potStandardGlowColor * 2);
			}
			potMeshGlowTime -= Time.deltaTime / .5f;
		}
		if (!begin && mainDoor != null)
		{
			mainDoor.Trigger();
			// Reset when the door hides, so turning the object on again opens the door again.
			begin = true;
		}
		if (destroyTimer > 0)
		{
			destroyTimer -= Time.deltaTime;
			if (destroyTimer <= 0)
			{
				gameObject.SetActive(false);
				begin = false;
			}
		}
		if (missileTimer > 0)
		{
			if (shootMissileTimer > 0)
			{
				shootMissileTimer -= Time.deltaTime;
				if (shootMissileTimer <= 0)
				{
					fireMissile();
				}
			}
			missileTimer -= Time.deltaTime;
			if (missileTimer <= 0)
			{
				mainDoor.Close();
				destroyTimer = 1.5f;
			}
		}
		if (shootDelay > 0)
		{
			shootDelay -= Time.deltaTime;
			if (shootDelay <= 0)
			{
				Shoot();
			}
		}
	}

	public void SetOffset(float v)
	{
		// v counts missile intervals; v = 2 adds 1.5 s before the first missile, which spaces out
		// several doors.
		offset = v * timeBetweenMissiles;
	}

	public void SetTrackingTime(float t)
	{
		trackingTime = t;
	}

	public void Shoot()
	{
		if (missilePrefab != null)
		{
			// Clears any hide already pending, so it can't cut the missile window short.
			destroyTimer = 0;
			missileTimer = maxMissileTime;
			shootMissileTimer = timeBetweenMissiles + offset;
			return;
		}
		Debug.Log("Shoot door");
		mainDoor.Close();
		destroyTimer = 1.5f;
		GameObject obj = Instantiate(throwPrefabs[Random.Range(0, throwPrefabs.Length)], transform.position + Vector3.up, transform.rotation);
		if (obj)
		{
			lastThrown = obj;
			SoundEngine.Event("Lord_PotThrow", gameObject);
			HurlPot hp = obj.GetComponent<HurlPot>();
			if (hp)
			{
				// A HurlPot is aimed at the player's current position; any other object is flung
				// forward at 60 units per second, give or take 10%.
				hp.ThrowAt(PlayerGlobal.instance.transform.position);
				hp.SetTrackingTime(trackingTime);
				potMesh = hp.GetComponentInChildren<MeshRenderer>();
				if (potMesh != null)
				{
					potMeshGlowTime = 1;
					potGlowColor.r = potGlowColor.g = potGlowColor.b = potMeshGlowTime;
					potMesh.material.SetColor("_EmissionColor", potGlowColor);
				}
			}
			else
			{
				Rigidbody b = obj.GetComponent<Rigidbody>();
				if (b)
				{
					b.velocity = transform.forward * (60) * Random.Range(.9f, 1.1f);
					b.angularVelocity = (transform.forward);
				}
			}
		}
	}

	public void DelayShoot(float t = 1f)
	{
		shootDelay = t;
	}

	public void SetSide(bool flipped)
	{
	}

	void fireMissile(bool direct = true)
	{
		// Re-arms the interval. Each missile is aimed at a GameNode found by GrabNode around the
		// player, with a radius of 16, or at the player itself if no node comes back.
		shootMissileTimer = timeBetweenMissiles;
		Debug.Log("FIRE MISSILE");
		GameObject obj;
		obj = Instantiate(missilePrefab, transform.position + Vector3.up, Quaternion.identity);
		RedeemerMissile b = obj.GetComponent<RedeemerMissile>();
		GameNode node = null;
		Vector3 v = PlayerGlobal.instance.transform.position;
		node = GameNode.GrabNode(v, 16f, false);
		Vector3 goR;
		if (node != null)
		{
			goR = node.GetPosition();
		}
		else
		{
			goR = v;
		}
		if (b)
		{
			b.ThrowAt(goR);
		}
	}

	public void ForceDestroy()
	{
		// Only the most recently thrown object is removed.
		if (lastThrown != null)
		{
			Destroy(lastThrown);
		}
	}
}
