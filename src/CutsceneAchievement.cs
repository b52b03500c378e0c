/*
 * Unlocks its configured achievement when EndCutscene finds this component; an empty id is
 * skipped.
 */
using UnityEngine;


public class CutsceneAchievement : MonoBehaviour {
	public string achievementId;

	public void Unlock()
	{
		if(achievementId != "")
		{
			AchievementControl.UnlockAchievement(achievementId);
		}
	}
}
