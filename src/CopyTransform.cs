/*
 * Keeps this object on the camera, the camera rig's position, or a target transform, adding offset
 * to the copied position. updateWhen picks whether this happens in Update, FixedUpdate or
 * LateUpdate; each callback acts only in its own mode.
 */
using UnityEngine;

public class CopyTransform : MonoBehaviour {
	public enum UpdateType {
		Update,
		Fixed,
		Late
	}
	public bool trackCamera;
	public bool trackCameraFocus;
	public Transform target;
	public UpdateType updateWhen;
	public Vector3 offset;
	public float camDistance;
	public bool copyPos=true;
	public bool copyRot=true;

    void Update()
    {
		if(updateWhen==UpdateType.Update) {
			if(trackCamera) {
				if(PlayerGlobal.GetCamera()!=null) {
        			if(copyPos) {
            			// Only the Update path applies camDistance, placing the object that far
            			// along the camera's forward. The camera's rotation is copied even when
            			// copyRot is false.
            			transform.position=PlayerGlobal.GetCamera().transform.position+offset+PlayerGlobal.GetCamera().transform.forward*camDistance;
            		}
            		transform.rotation=PlayerGlobal.GetCamera().transform.rotation;
				}
			}
			else if(trackCameraFocus) {
				if(CameraMovementControl.instance) {
            		// Camera-focus mode copies position only, with no offset.
            		transform.position=CameraMovementControl.instance.transform.position;
				}
			}
			else {
        		if(copyPos) {
            		transform.position=target.position+offset;
            	}
        		if(copyRot) {
            		transform.rotation=target.rotation;
            	}
			}
		}
    }

	void LateUpdate() {
		if(updateWhen==UpdateType.Late) {
			if(trackCamera) {
				if(PlayerGlobal.GetCamera()!=null) {
            		// Here copyPos, copyRot and camDistance are ignored, so the camera's position
            		// and rotation are always copied.
            		transform.position=PlayerGlobal.GetCamera().transform.position+offset;
            		transform.rotation=PlayerGlobal.GetCamera().transform.rotation;
				}
			}
			else if(trackCameraFocus) {
				if(CameraMovementControl.instance) {
            		transform.position=CameraMovementControl.instance.transform.position;
				}
			}
			else {
				if(copyPos) {
            		transform.position=target.position+offset;
				}
				if(copyRot) {
            		transform.rotation=target.rotation;
				}
			}
		}
	}

	void FixedUpdate() {
		if(updateWhen==UpdateType.Fixed) {
			// This path has no camera-focus branch, so trackCameraFocus alone falls through to
			// following target.
			if(trackCamera) {
				if(PlayerGlobal.GetCamera()!=null) {
            		transform.position=PlayerGlobal.GetCamera().transform.position+offset;
            		transform.rotation=PlayerGlobal.GetCamera().transform.rotation;
				}
			}
			else {
				if(copyPos) {
            		transform.position=target.position+offset;
				}
				if(copyRot) {
            		transform.rotation=target.rotation;
            	}
			}
		}
	}
}
