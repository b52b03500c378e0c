/*
 * A bumper that ignores the hit normal. It sends the bullet out along one of two fixed exits,
 * chosen by the bullet's travel direction. In the editor, gizmos draw both exits as red arrows.
 * Spawn points are offsets from this object's position and are not rotated by it.
 */
using UnityEngine;

public class BumperSpecific : Bumper {
	public Vector3 direction;
	public Vector3 spawnPoint;
	public Vector3 direction2;
	public Vector3 spawnPoint2;

    public override void GetHit(Bullet bullet, Collision col)
    {
        Vector3 vel=bullet.GetVelocity();
		// The sign of the dot product picks the exit. With direction (1,0,0) and a bullet moving
		// (0.6,0,0.8), the product is 0.6, so the bullet leaves from spawnPoint. A product of zero
		// or less, including perpendicular motion, uses spawnPoint2 and direction2.
		float product=Vector3.Dot(vel.normalized, direction);
		Debug.Log("DOT: "+product);
		if(product>0f) {
        	bullet.transform.position=transform.position+spawnPoint;
        	bullet.ChangeDirection(direction, 1f);
		} else {
			bullet.transform.position=transform.position+spawnPoint2;
        	bullet.ChangeDirection(direction2, 1f);
		}
		Debug.Log("BUMP");
    }

	void OnDrawGizmos() {
		Gizmos.color=Color.red;
		Gizmos.DrawLine(spawnPoint+transform.position, spawnPoint+transform.position+direction*5f);
		// Each arrowhead is two strokes from the tip back one unit along the direction, and
		// sideways by the direction rotated ±90° about Y.
		Gizmos.DrawLine(spawnPoint+transform.position+direction*5, spawnPoint+transform.position+direction*4+Quaternion.Euler(0, 90, 0)*direction);
		Gizmos.DrawLine(spawnPoint+transform.position+direction*5, spawnPoint+transform.position+direction*4+Quaternion.Euler(0, -90, 0)*direction);

		Gizmos.DrawLine(spawnPoint2+transform.position, spawnPoint2+transform.position+direction2*5f);
		Gizmos.DrawLine(spawnPoint2+transform.position+direction2*5, spawnPoint2+transform.position+direction2*4+Quaternion.Euler(0, 90, 0)*direction2);
		Gizmos.DrawLine(spawnPoint2+transform.position+direction2*5, spawnPoint2+transform.position+direction2*4+Quaternion.Euler(0, -90, 0)*direction2);
	}
}
