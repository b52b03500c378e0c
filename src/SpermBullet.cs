/*
 * A blob the OldCrowBoss spits when hit. It flies in an arc and, where it lands, hatches into a
 * sperm (spawnPrefab) that chases the player, unless its master has died meanwhile.
 */
using UnityEngine;

public class SpermBullet : Bullet
{
	public GameObject spawnPrefab;
	public float gravity = 30f;

	OldCrowBoss master;

	public void SetMaster(OldCrowBoss boss)
	{
		master = boss;
	}

	protected override void maintainElevation()
	{
		if (!body)
			return;

		Vector3 v = body.velocity;
		v.y -= gravity * Time.fixedDeltaTime;
		body.velocity = v;

		if (v.y > 0f)
			return;

		RaycastHit rch;
		Vector3 pos = transform.position + v * Time.fixedDeltaTime;
		if (Physics.Linecast(transform.position, pos - Vector3.up * radius, out rch, Globals.instance.solidLayers))
		{
			land(rch.point);
		}
		else if (PlayerGlobal.instance && transform.position.y <= PlayerGlobal.instance.transform.position.y)
		{
			land(transform.position);
		}
	}

	protected override void destroyOnWall(Collision col)
	{
		base.destroyOnWall(col);
		hatch(col.contacts[0].point);
	}

	void land(Vector3 point)
	{
		alive = false;
		createSpark(point, Vector3.up);
		hatch(point);
		Destroy(gameObject);
	}

	void hatch(Vector3 point)
	{
		if (!spawnPrefab || (master != null && !master.IsAlive()))
			return;

		GameObject sperm = Instantiate(spawnPrefab, point + Vector3.up * 0.5f, Quaternion.identity);
		sperm.transform.SetParent(GameRoom.GetCurrentContents());

		AI_Sperm s = sperm.GetComponent<AI_Sperm>();
		if (s)
		{
			Vector3 dir = shootVector;
			dir.y = 0f;
			s.Spawn(dir.normalized);
		}
	}
}
