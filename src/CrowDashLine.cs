/*
 * Drives a chain effect between the first two child transforms: child 0 is the start and child 1
 * is the end. StartGeneration resets a 0–1 tween that Update advances over half a second, growing
 * the LineRenderer from the start toward the end while the particle emitter sits one unit above
 * the midpoint. AimAtPlayer moves both endpoints and recomputes the cached length used for the
 * particle radius. UpdateParticles is driven from outside with another tween to retract the chain
 * onto the end point.
 */
using UnityEngine;

public class CrowDashLine : MonoBehaviour
{
    private Transform p1;
    private Transform p2;
    private ParticleSystem pSystem;
    private LineRenderer chain;
    private float length;

    private float tween = 1;
    private float outTween = 1;

    // Start is called before the first frame update
    void Start()
    {
        p1 = transform.GetChild(0);
        p2 = transform.GetChild(1);
        pSystem = GetComponentInChildren<ParticleSystem>();
        // The cached span sets the particle shape radius to half the line length; AimAtPlayer
        // replaces it after moving the points.
        length = Vector3.Distance(p1.position, p2.position);
        chain = GetComponentInChildren<LineRenderer>();
        StopGeneration();
    }

    // Update is called once per frame
    void Update()
    {
        updateParticles();
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.black;
        p1 = transform.GetChild(0);
        p2 = transform.GetChild(1);
        Gizmos.DrawLine(p1.position, p2.position);
        Gizmos.DrawCube(p1.position, Vector3.one);
        Gizmos.DrawWireCube(p2.position, Vector3.one);
    }

    public Vector3 GetPosition(float tween)
    {
        return Vector3.Lerp(p1.position, p2.position, tween);
	}

    public Vector3 GetDirection()
	{
        return (p2.position - p1.position).normalized;
	}

    public void StartGeneration()
	{
        // The tween only restarts when idle, so repeated calls during a run neither reset progress
        // nor replay the sound.
        if (tween >= 1)
		{
            SoundEngine.Event("OldCrow_ChainFire", this.gameObject);
            tween = 0f;
        }
    }

    public void StopGeneration()
	{
        tween = 1;
    }

    public bool IsGenerating()
	{
        return (tween < 1);
	}

    private void updateParticles()
	{
        if(tween < 1)
		{
          // Dividing by 0.5 makes one run last half a second; at 60 fps each frame adds about
          // 0.033. The last step can overshoot 1, which ends the run.
          tween += Time.deltaTime / 0.5f;
            ParticleSystem.ShapeModule shape = pSystem.shape;
            shape.radius = length * 0.5f;
            pSystem.transform.position = Vector3.up + GetPosition(0.5f);
            updateChain(tween, true);
        }
	}

    public void UpdateParticles(float crowTween)
    {
        // crowTween is inverted. At 0 the moving end sits on the start point, giving the full
        // chain; at 1 it collapses onto the end point.
        updateChain(1 - crowTween, false );
        pSystem.transform.position = Vector3.up + GetPosition(0.5f);
    }

    public void AimAtPlayer(Vector3 startPos, Vector3 normal)
	{
        p1.position = startPos;
        // The end point lies 100 times normal beyond the player, so the line runs through the
        // player instead of stopping on it.
        p2.position = (PlayerGlobal.instance.transform.position) + (normal * 100);
        pSystem.transform.right = normal;
        length = Vector3.Distance(p1.position, p2.position);
    }

    public void EnableCollision()
	{
        ParticleSystem.CollisionModule col = pSystem.collision;
        col.enabled = true;
    }

    private void updateChain(float t, bool tweenIn = true)
    {
        if (chain)
        {
            if (tweenIn)
            {
                float sclMax = 0.2f;
                // A random x/z offset of up to 0.2 jitters the growing tip every frame; both ends
                // are raised one unit.
                Vector3 offset = new Vector3(Random.Range(-sclMax, sclMax), 0, Random.Range(-sclMax, sclMax));

                Debug.Log("IN: " + t);
                chain.SetPosition(1, p1.position + Vector3.up);
                chain.SetPosition(0, GetPosition(t) + Vector3.up + offset);
            }
            else
            {
                Debug.Log("OUT: " + t);
                // Trail out
                Vector3 diff = p1.position - p2.position;
                chain.SetPosition(0, p2.position + (diff * t) + Vector3.up);
                chain.SetPosition(1, p2.position + Vector3.up);
            }
        }
    }
}
