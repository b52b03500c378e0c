/*
 * Fires the list's triggers one per NextAnimation call, repeating the first when single is set and
 * stopping after the last; an idle trigger, in any letter case, makes the NPC look at the player
 * and any other stops it.
 */
using UnityEngine;

public class NPCAnimator : MonoBehaviour {
	public Animator anim;
	public string[] animationList;
	private int index;
	public NPCIKControl ikControl;
	public bool single;

	public void NextAnimation() {
		if( anim && index < animationList.Length ) {

			Debug.Log( "PLAY: " + animationList[index] );
			checkIK( animationList[index] );
			anim.SetTrigger( animationList[index] );
			if( !single ) {
				index ++;
			}
		}
	}

	void checkIK( string state ) {
		if( ikControl != null ) {
			if( state.ToLower() == "idle" ) {
				ikControl.LookAtPlayer( true );
			} else {
				ikControl.LookAtPlayer( false );
			}
		}
	}
}
