/*
 * Explosion that also ramps a _Glow value on each child particle material to 1 + curve × maxGlow
 * over maxGlowTime, then holds the last value. Renderer.material gives each renderer its own
 * material instance.
 */
using UnityEngine;

public class GlowExplosion : Explosion
{
    public float maxGlowTime;
    public float maxGlow;
    private float gTimer;
    private ParticleSystemRenderer[] pSys;

    protected override void Start()
    {
        base.Start();
        pSys = GetComponentsInChildren<ParticleSystemRenderer>();
    }

    protected override void Update()
    {
        base.Update();

        if (gTimer < maxGlowTime)
        {
            gTimer += Time.deltaTime;
            float c = curve.Evaluate(gTimer / maxGlowTime);
            for (int i = 0; i < pSys.Length; ++i)
            {
                pSys[i].material.SetFloat("_Glow", 1 + c * maxGlow);
            }
        }
    }
}
