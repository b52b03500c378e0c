/*
 * Extends HurlPot with a spore that grows in flight and explodes on landing. While flying, Update
 * runs the base flight and eases the visible mesh scale toward maxScale. On landing it spawns
 * explosionPrefab and detaches its particle system. If deleteTimer is positive it hides the mesh
 * and lingers until the timer runs out; otherwise the base land behavior runs. updateTarget lets a
 * caller move the landing point only early in the throw.
 */
using UnityEngine;

public class HurlSpore : HurlPot
{
    public GameObject explosionPrefab;
    protected MeshRenderer mesh;

    /// <summary>
    /// Working scale value. It is applied to the mesh before being advanced, so the mesh lags by
    /// one frame.
    /// </summary>
    public Vector3 scale;

    public float maxScale = 2;
    protected bool landed;

    public float deleteTimer;

    ParticleSystem pSys;

    protected override void Start()
    {
        base.Start();
        mesh = GetComponentInChildren<MeshRenderer>();
        mesh.transform.localScale = scale;
        pSys = GetComponentInChildren<ParticleSystem>();
    }

    protected virtual void updateDeletion()
    {
        deleteTimer -= Time.deltaTime;
        if (deleteTimer < 0)
        {
            Destroy(gameObject);
        }
    }

    protected override void Update()
    {
        // After a landing with a positive timer, the flight update is skipped entirely and only
        // the countdown runs.
        if (landed && deleteTimer > 0)
        {
            updateDeletion();
            return;
        }
        base.Update();
        mesh.transform.localScale = scale;
        // Example: at 60 fps the fraction is about 0.067, so a scale of 0.5 heading to 2 becomes
        // 0.6 after one frame. y and z copy x to keep the scale uniform.
        scale.x = Mathf.Lerp(scale.x, maxScale, Time.deltaTime * 4);
        scale.y = scale.z = scale.x;
    }

    protected override void land()
    {
        // The landed flag makes the landing effects happen at most once.
        if(!landed)
        {
            landed = true;
            if(deleteTimer <= 0)
            {
                base.land();
            }
            else
            {
                mesh.enabled = false;
            }

            Instantiate(explosionPrefab, transform.position, Quaternion.identity);

            handleParticlesOnLanding();
        }
    }

    protected virtual void handleParticlesOnLanding()
    {
        if (pSys)
        {
            // Reparenting to the room contents keeps the particles alive after this object is
            // destroyed. A TimedDelete, if present, removes them 2 seconds later.
            pSys.transform.SetParent(GameRoom.GetCurrentContents());
            TimedDelete time = pSys.GetComponent<TimedDelete>();
            if(time)
            {
                time.timer = 2;
                time.enabled = true;
            }
        }
    }

    public void updateTarget(Vector3 newTarget)
    {
        // The new point can only be taken while HurlPot's tween is below 0.7. The stored end point
        // is one unit above the given target.
        if(tween < 0.7f)
        {
            endPos = newTarget + Vector3.up;
        }
    }
}
