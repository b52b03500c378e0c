/*
 * Watches the child WaveSpawner and fires the "open" trigger once its waves are won. FadeOut
 * starts a white screen fade, and Update waits for it to finish before loading fromScene with
 * spawn ID "AVARICE1".
 */
using UnityEngine;

public class AvariceRoom : MonoBehaviour
{
	public string fromScene;
	WaveSpawner waves;
	Animator anim;
	bool transitionBack;
	bool fadingOut;

	void Start()
	{
		waves = GetComponentInChildren<WaveSpawner>();

		anim = GetComponent<Animator>();
	}

	void Update()
	{
		// The lookup is retried every frame until a child spawner is found.
		if (waves == null)
		{
			waves = GetComponentInChildren<WaveSpawner>();

		}
		else
		{
			if(!transitionBack)
			{
				if(waves.IsWon())
				{
					// transitionBack latches, so the open trigger fires only once.
					transitionBack = true;
					anim.SetTrigger("open");
				}
			}
		}

		if(fadingOut)
		{
			if(!ScreenFade.instance.IsFading())
			{
				Debug.Log("Go to previous scene");
				fadingOut = false;
				
				LevelSpawn.currentSpawnID = "AVARICE1";
				GameSceneManager.LoadScene(fromScene, true);
				
			}
		}

	}

	public void FadeOut()
	{
		fadingOut = true;
		ScreenFade.instance.SetColor(Color.white, false);
		ScreenFade.instance.FadeOut(1, true);
	}
}
