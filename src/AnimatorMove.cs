/*
 * Moves the parent by the animator's root-motion offset, not this object. It uses the parent's
 * Rigidbody when one exists, and otherwise sets the parent's position directly.
 */
using UnityEngine;

public class AnimatorMove : MonoBehaviour {
	Animator animator;
	RaycastHit[] hitData=new RaycastHit[20];
	private Rigidbody body;
	private Vector3 moveNormal;

    // Start is called before the first frame update
    void Start() {
		animator=GetComponent<Animator>();
		if(transform.parent) {
			body=transform.parent.GetComponent<Rigidbody>();
		}
	}

	void OnAnimatorMove() {
		if(Globals.instance==null) {
			return;
		}
		if(animator&&animator.applyRootMotion) {
			Vector3 pos=transform.parent.position;
			pos.y+=animator.deltaPosition.y;
			pos.x+=animator.deltaPosition.x;
			pos.z+=animator.deltaPosition.z;
			moveNormal=animator.deltaPosition.normalized;
			if(body) {
				// Casts one unit from the body along the move direction against the solid layers.
				// Any hit cancels this frame's motion.
				if(Physics.RaycastNonAlloc(
					body.position,
					moveNormal,
					hitData,
					1,
					Globals.instance.solidLayers
				)>0) {
					return;
				}
				body.MovePosition(body.position+animator.deltaPosition);
			}
			else {
				transform.parent.position=pos;
			}
		}
	}
}
