/*
 * Keeps its camera focused after speaking and starts its cutscene instead of resuming it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Cinemachine;

public class NPCCharacterToCutscene : NPCCharacter {
	protected override void unfocusCamera() {

	}

	protected override void resumeCutscene() {
		if( cutscene ) {
			cutscene.Trigger();
		}
	}
}
