/*
 * Each NextCamera call raises the next virtual camera to priority 100 and drops the previous one
 * to 0, fires its Animator's play trigger if present, advances a DofFocusList on the same object
 * and, when playerForcePos is set, snaps the player to it. Calls past the end do nothing; Reset
 * zeros all priorities and restarts from the first camera.
 */
using UnityEngine;
using Cinemachine;

public class NPCCameraControl : MonoBehaviour {
	public CinemachineVirtualCamera[] camList;
	public Transform playerForcePos;

	private int currentIndex;
	private DofFocusList dofList;

	public void Reset() {
		Debug.Log( "Reset NPCCameraControl" );
		currentIndex = 0;
		for( int i = 0; i < camList.Length; ++i ) {
			camList[i].Priority = 0;
		}
	}

	public void NextCamera() {
		if( currentIndex < camList.Length ) {

			if( playerForcePos ) {
				PlayerGlobal.instance.SetPosition( playerForcePos.position, false, false );
				PlayerGlobal.instance.transform.rotation = playerForcePos.rotation;
			}

			if( currentIndex > 0 ) {
				camList[ currentIndex - 1 ].Priority = 0;
			}
			camList[currentIndex].Priority = 100;

			Animator anim = camList[currentIndex].GetComponent<Animator>();
			if( anim != null ) {
				anim.SetTrigger( "play" );
			}

			Debug.Log( "NEXT CAM: " + camList[currentIndex].name  + "index: " + currentIndex );
			currentIndex ++;

			if( dofList == null ) {
				dofList = GetComponent<DofFocusList>();
			}
			if( dofList != null ) {
				dofList.NextDofFocus();
			}
		}
	}
}
