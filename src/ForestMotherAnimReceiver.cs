/*
 * Receives animation events on the boss model and relays them to the parent ForestMother and a
 * child FlowerBase, adding screen shake and sounds. One-shot sounds are guarded by flags that a
 * shared countdown clears. Each guarded event rearms vineResetTimer, and when it reaches zero
 * Update resets every flag and the slam prep count, so the next cycle plays them again. When
 * animate is set, Update also writes dissolve into each child renderer's material.
 */
using UnityEngine;

public class ForestMotherAnimReceiver : MonoBehaviour
{
	private ForestMother master;

	private FlowerBase flowerBase;

	public bool animate;

	public float dissolve;

	public float edgeDissolve;

	private Renderer[] mRend;

	private float vineResetTimer;

	private int slamPrepCount;

	private bool playedSlam;

	private bool playedDrop;

	private bool playedPrep;

	private bool didSmallSpin;

	private bool didHyperSpin;

	private bool didLiftUp;

	private bool bombCharge;

	private float endHyperTimer;

	private void Start()
	{
		// Expects to sit directly under the ForestMother object.
		master = base.transform.parent.GetComponent<ForestMother>();
		flowerBase = GetComponentInChildren<FlowerBase>();
		mRend = GetComponentsInChildren<Renderer>();
	}

	private void Update()
	{
		if (endHyperTimer > 0f)
		{
			endHyperTimer -= Time.deltaTime;
		}
		if (vineResetTimer > 0f)
		{
			vineResetTimer -= Time.deltaTime;
			if (vineResetTimer <= 0f)
			{
				slamPrepCount = 0;
				didLiftUp = false;
				didHyperSpin = false;
				didSmallSpin = false;
				playedDrop = (playedPrep = (playedSlam = false));
				bombCharge = false;
			}
		}
		if (animate)
		{
			for (int i = 0; i < mRend.Length; i++)
			{
				// Reading material gives each renderer its own material instance, so the value is
				// set per renderer.
				mRend[i].material.SetFloat("_SliceAmount", dissolve);
			}
		}
	}

	public void Anim_StartSpin()
	{
		flowerBase.StartSpin();
	}

	public void Anim_StartSlowSpin()
	{
		master.AllVinesSlamImpact();
		ScreenShake.ShakeXY(8f, 30f, 12);
		master.VinesDown(v: true);
	}

	public void Anim_EndSpin()
	{
		flowerBase.EndSpin();
	}

	public void Anim_HyperStart()
	{
		flowerBase.StartHyperSpin();
	}

	public void Anim_VineLifting()
	{
		flowerBase.HardStop();
		ScreenShake.ShakeXY(4f, 20f, 8);
	}

	public void Anim_VineOffFloor()
	{
		master.OffFloor();
	}

	public void Anim_Land()
	{
		ScreenShake.ShakeXY(4f, 20f, 16);
		master.Land();
	}

	public void Anim_VineSlam()
	{
		ScreenShake.ShakeXY(4f, 20f, 8);
		master.VineSlamImpact();
	}

	public void Anim_StartSlamDamage()
	{
		master.StartSlamDamage();
	}

	public void Anim_EndSlamDamage()
	{
		master.EndSlamDamage();
	}

	public void Anim_Shoot()
	{
		master.ShootSpore();
	}

	public void Anim_SlamPrep()
	{
		// Three seconds without another prep resets the count. Drop sounds play on preps 1, 3, 5
		// and 7.
		vineResetTimer = 3f;
		slamPrepCount++;
		Debug.Log("SLAM: " + slamPrepCount);
		if (slamPrepCount == 1)
		{
			SoundEngine.Event("PlantBossAttackDrop1", base.gameObject);
		}
		if (slamPrepCount == 3)
		{
			SoundEngine.Event("PlantBossAttackDrop2", base.gameObject);
		}
		if (slamPrepCount == 5)
		{
			SoundEngine.Event("PlantBossAttackDrop3", base.gameObject);
		}
		if (slamPrepCount == 7)
		{
			SoundEngine.Event("PlantBossAttackDrop4", base.gameObject);
		}
	}

	public void Anim_SlowSlam(int value)
	{
		Debug.Log("Slow Slam: " + value);
		// Each value plays its sound once per cycle: 2 the slam, 1 the drop, and any other the
		// prep.
		switch (value)
		{
		case 2:
			if (!playedSlam)
			{
				SoundEngine.Event("PlantBossAttackSlam4", base.gameObject);
				playedSlam = true;
			}
			break;
		case 1:
			if (!playedDrop)
			{
				playedDrop = true;
				SoundEngine.Event("PlantBossAttackDrop4", base.gameObject);
			}
			break;
		default:
			if (!playedPrep)
			{
				playedPrep = true;
				SoundEngine.Event("PlantBossAttackPrep4", base.gameObject);
			}
			break;
		}
	}

	public void Anim_PrepSmallSpin()
	{
		if (!didSmallSpin)
		{
			vineResetTimer = 1f;
			didSmallSpin = true;
			SoundEngine.Event("PlantBossSmallSpin", base.gameObject);
		}
	}

	public void Anim_StartHyperSpin()
	{
		if (!didHyperSpin)
		{
			vineResetTimer = 1f;
			didHyperSpin = true;
			SoundEngine.Event("PlantBossSpinAttackStart", base.gameObject);
		}
	}

	public void Anim_LiftUpStart()
	{
		if (!didLiftUp)
		{
			vineResetTimer = 1f;
			didLiftUp = true;
			SoundEngine.Event("PlantBossStandUpPhase", base.gameObject);
		}
	}

	public void Anim_PlaySound(string str)
	{
		Debug.Log("PLAYSOUND: " + str);
		SoundEngine.Event(str, base.gameObject);
	}

	public void Anim_BombCharge()
	{
		if (!bombCharge)
		{
			bombCharge = true;
			vineResetTimer = 1f;
			SoundEngine.Event("PlantBossBombCharge", base.gameObject);
		}
	}

	public void Anim_EndHyper()
	{
		// Repeats within half a second are ignored.
		if (!(endHyperTimer > 0f))
		{
			endHyperTimer = 0.5f;
			SoundEngine.Event("PlantBossSpinAttackEnd", base.gameObject);
		}
	}
}
