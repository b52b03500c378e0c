/*
 * Bullet variant with its hit sound cleared that destroys its own GameObject after base collision
 * handling.
 */
using UnityEngine;

public class MiniRootAttack : Bullet
{
	protected override void Start()
	{
		base.Start();
		soundHitEventId = "";
	}

	protected override void destroySelf(Collision col)
	{
		base.destroySelf(col);
		Object.Destroy(base.gameObject);
	}
}
