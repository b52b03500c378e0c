/*
 * A lamp or brazier that fire arrows light. A lit lamp counts as an unlocked key, so LampLocks and
 * doors can wait on it and the save keeps it burning; once fully lit it sets passing arrows on fire.
 */
using UnityEngine;

public class FireLamp : BaseKey
{
    public ParticleSystem[] fireParticles;
    public Light lightSource;
    public float lightIntensity = 2f;
    public float igniteTime = 0.5f;

    protected bool on;
    float igniteTween;

    void Start()
    {
        if (IsUnlocked())
        {
            TurnOn(true);
        }
        else
        {
            adjustParticles(false);
            if (lightSource)
                lightSource.enabled = false;
        }
    }

    protected virtual void Update()
    {
        // The flame grows over igniteTime; only then does it light arrows itself.
        if (on && igniteTween < 1f)
        {
            igniteTween += igniteTime > 0f ? Time.deltaTime / igniteTime : 1f;
            if (igniteTween > 1f)
                igniteTween = 1f;

            if (lightSource)
                lightSource.intensity = lightIntensity * igniteTween;
        }
    }

    public bool IsOn()
    {
        return on;
    }

    public bool IsLit()
    {
        return on && igniteTween >= 1f;
    }

    // A burning arrow passed through the lamp.
    public void ArrowTrigger()
    {
        TurnOn(false);
    }

    public void TurnOn(bool silent)
    {
        if (on)
            return;

        on = true;
        // A lamp that was already lit in the save burns at full strength at once.
        igniteTween = silent ? 1f : 0f;

        if (lightSource)
        {
            lightSource.enabled = true;
            lightSource.intensity = lightIntensity * igniteTween;
        }

        adjustParticles(true);

        if (IsLocked())
            Unlock();

        didTurnOn(silent);
    }

    protected virtual void adjustParticles(bool value)
    {
        if (fireParticles == null)
            return;

        for (int i = 0; i < fireParticles.Length; i++)
        {
            if (fireParticles[i])
            {
                if (value)
                    fireParticles[i].Play();
                else
                    fireParticles[i].Stop();
            }
        }
    }

    // Subclasses add what happens when the lamp lights (silent: restored from the save).
    protected virtual void didTurnOn(bool silent = false)
    {
    }
}
