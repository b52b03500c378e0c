/*
 * Bounces a bullet off this object: it reflects the bullet about the contact normal and snaps it
 * to the contact point.
 */
using UnityEngine;

public class Bumper : MonoBehaviour {

	public virtual void GetHit(Bullet bullet, Collision col) {
		Vector3 normal=col.contacts[0].normal;
		bullet.Reflect(normal);
		bullet.transform.position=col.contacts[0].point;
	}
	public virtual void GetHit(Bullet bullet, Vector3 p, Vector3 n) {
		bullet.Reflect(n);
		bullet.transform.position=p;
	}
}
