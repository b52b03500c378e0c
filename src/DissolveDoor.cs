/*
 * A door that dissolves open. Once startKey is unlocked, the door's key list is replaced by endKey
 * alone. While IsLocked reports false and unlockDelay has run out, timer falls from 1 to 0,
 * raising _DissolveAmount and then disabling the collider. While locked, the timer climbs back and
 * the collider is enabled.
 */
using UnityEngine;

public class DissolveDoor : BaseLock
{
    public float revealTime;
    public BaseKey startKey;
    public BaseKey endKey;
    public float unlockDelay = 1f;

    MeshRenderer mesh;
    Material material;
    Collider collide;

    float timer;
    bool started;

    protected override void Start()
    {
        base.Start();
        mesh = GetComponent<MeshRenderer>();
        // mesh.material gives this renderer its own material instance, so changing the dissolve
        // value affects only this door.
        material = mesh.material;
        collide = GetComponent<Collider>();
    }

    protected override void Update()
    {
        base.Update();

        if (startKey.IsUnlocked())
        {
            doStartUnlock();
        }

        if (IsLocked())
        {
            if (timer < 1f)
            {
                timer += Time.deltaTime;
                material.SetFloat("_DissolveAmount", (1f - timer));
                collide.enabled = true;
            }
        }
        else if (unlockDelay <= 0f)
        {
            if (timer > 0f)
            {
                timer -= Time.deltaTime;
                material.SetFloat("_DissolveAmount", 1f - timer);

                if (timer <= 0f)
                {
                    timer = 0f;
                    collide.enabled = false;
                }
            }
        }
        else
        { 
            unlockDelay -= Time.deltaTime;
        }
    }

    void doStartUnlock()
    {
        if (!started)
        {
            started = true;
            key = new BaseKey[1];
            key[0] = endKey;
        }
    }
}
