/*
 * Carries the object along with whatever moving platform the GroundSensor reports. FixedUpdate
 * caches the platform, and LateUpdate adds the platform's position delta and yaw delta to this
 * transform, then has CharacterMovementControl absorb the new angle.
 */
using UnityEngine;

public class MovingPlatformRider : MonoBehaviour {
	private MovingPlatform platformBelow;
	private CharacterMovementControl mover;
	private GroundSensor gSensor;

	private void Start () {
		mover = GetComponent <CharacterMovementControl>();
		gSensor = GetComponent <GroundSensor>();
	}

	private void FixedUpdate () {
		platformBelow = getPlatformBelow();
	}

	private void LateUpdate () {
		if (platformBelow) {
			this.transform.position += platformBelow.GetDelta();
			// Only yaw is carried; pitch and roll are kept as they are.
			this.transform.rotation 
				= Quaternion.Euler (this.transform.rotation.eulerAngles.x,
									this.transform.rotation.eulerAngles.y + platformBelow.GetDeltaAngle(),
									this.transform.rotation.eulerAngles.z);
			if (mover) {
				mover.AbsorbCurrentAngle();
			}

		}
	}

	public bool IsOnMovingPlatform () {
		return platformBelow != null;
	}

	private MovingPlatform getPlatformBelow () {
		if (gSensor) {
			return gSensor.GetCurrentMovingPlatform();
		}
		return null;
	}


}
