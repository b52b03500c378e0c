/*
 * Takes the place of a truth tablet until its lock opens. It then builds up a light over maxTime,
 * flashes the screen and swaps itself for the tablet prefab. The spawned id is saved on unlock,
 * and Start spawns at once if the id is already saved, so a collected tablet comes back on reload
 * without the effect. Spawning parents the tablet to this object's parent and destroys this
 * object.
 */
using Cinemachine.PostFX;
using UnityEngine;

public class TruthTabletSpawner : BaseLock
{
    public string spawnedId;

    public GameObject objectPrefabToSpawn;
    public GameObject spawnEffect;

    public GameObject poof;

    public float maxTime;
    float timer;
    bool triggered;

    public Color flashColor;

    Light theLight;

    ParticleSystemForceField force;

    bool nextFrameSpawn;
    bool didSpawn;

    protected override void Start()
    {
        base.Start();
        theLight = GetComponentInChildren<Light>();
        force = GetComponentInChildren<ParticleSystemForceField>();
        spawnEffect.SetActive(false);

        if (GameSave.GetSaveData().IsKeyUnlocked(spawnedId))
        {
            spawnObject();
        }
    }

    protected override void Update()
    {
        base.Update();

        if (triggered)
        {
            if (timer < 1f)
            {
                // Light intensity rises from 0 to 5 as timer goes from 0 to 1; maxTime 2 gives two
                // seconds of build-up.
                theLight.intensity = Mathf.Lerp(0f, 5, timer);
                timer += Time.deltaTime / maxTime;

                if (timer >= 1)
                {
                    ScreenFade.instance.SetColor(flashColor, false);
                    ScreenFade.instance.FadeIn(1f, true);
                    SoundEngine.Event("TruthTabletAppearFlash", gameObject);
                    if (poof)
                    {
                        poof.SetActive(true);
                    }
                    force.gravity = -10;
                    // The flash, sound and poof happen before the spawn flag is set, and the check
                    // below acts on it in this same Update.
                    nextFrameSpawn = true;
                }
            }
            else
            {
                if(theLight.intensity > 0)
                {
                    theLight.intensity -= Time.deltaTime * 5;
                }
                if(theLight.intensity <= 0)
                {
                    theLight.enabled = false;
                }
            }
        }

        if(nextFrameSpawn && !didSpawn)
        {
            didSpawn = true;
            spawnObject();
        }
    }

    void spawnObject()
    {
        Debug.Log("Spawn Tablet");
        GameObject spawned = Instantiate(objectPrefabToSpawn, transform.position, Quaternion.identity);
        spawned.transform.SetParent(transform.parent);
        Destroy(gameObject);
    }

    protected override void doUnlock()
    {
        base.doUnlock();
        triggered = true;

        // The id is saved at unlock time, before the tablet exists, so a reload spawns it directly
        // from Start.
        GameSave.GetSaveData().SetKeyState(spawnedId, true);
        spawnEffect.SetActive(true);

        // A maxTime of zero or less skips the build-up, the light and the flash, and spawns at the
        // next Update check.
        if (maxTime <= 0f)
        {
            timer = 1;
            force.gravity = -10;
            nextFrameSpawn = true;
        }
        else
        {
            SoundEngine.Event("TruthTabletAppearStart", gameObject);
        }
    }
}
