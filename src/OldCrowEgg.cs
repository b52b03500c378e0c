/*
 * The egg the OldCrowBoss lays. It rides on the boss's egg bone until thrown, flies in an arc to the
 * target and hatches there into hatchPrefab. An egg whose boss died breaks without hatching.
 */
using UnityEngine;

public class OldCrowEgg : HurlPot {
	public GameObject hatchPrefab;

	OldCrowBoss master;
	bool thrown;

	public void SetMaster(OldCrowBoss boss){
		master = boss;
	}

	public override void ThrowAt(Vector3 pos){
		thrown = true;
		transform.SetParent(GameRoom.GetCurrentContents());
		base.ThrowAt(pos);
	}

	protected override void Update(){
		if (!thrown && master != null && !master.IsAlive()) {
			Destroy(gameObject);
			return;
		}

		base.Update();
	}

	protected override void land(){
		if (hatchPrefab && master && master.IsAlive()) {
			GameObject child = Instantiate(hatchPrefab, transform.position, Quaternion.identity);
			child.transform.SetParent(GameRoom.GetCurrentContents());
		}

		base.land();
	}
}
