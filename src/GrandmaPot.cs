/*
 * Keeps a scene-wide list of rigidbodies from smashed pots and pushes them through static calls.
 * AddPot registers every child rigidbody of a smashed pot. Push shoves them and the player
 * sideways relative to a direction, and Pulse shoves them outward from a point; both weaken the
 * force with horizontal distance. Bodies 100 units or more from the source are destroyed and
 * dropped from the list. The instance is the last GrandmaPot to wake, and AddPot, Push and Pulse
 * do nothing while there is none.
 */
using System.Collections.Generic;
using UnityEngine;

public class GrandmaPot : MonoBehaviour
{
    private static GrandmaPot instance;
    private List<Rigidbody> bodies = new List<Rigidbody>();
    public float gravity = 1f;
    public float pushPower = 1f;

    private void Awake()
    {
        instance = this;
    }
    private void OnDestroy()
    {
        bodies.Clear();
        // Clears the static reference only if it still points here, so a newer instance isn't
        // lost.
        if (instance == this)
        {
            instance = null;
        }
    }

    public static void DestroyAll()
    {
        for(int i = 0; i < instance.bodies.Count; i++)
        {
            Destroy(instance.bodies[i].gameObject);
        }
        instance.bodies.Clear();
    }

    public static void AddPot(GameObject smashedPot)
    {
        if(instance)
        {
            Rigidbody[] bodies = smashedPot.GetComponentsInChildren<Rigidbody>();
            for(int i = 0; i < bodies.Length; i++)
            {
                instance.bodies.Add(bodies[i]);
            }
            
        }
    }

    public static void Push(Vector3 source, Vector3 dir, float power = 15f)
    {
        if (instance)
        {
            // Turns the direction 90° about Y, so bodies are pushed across it rather than along
            // it.
            dir = Quaternion.Euler(0f, 90f, 0f) * dir;
            Vector3 dif;
            float defPower;
            // Runs backwards so RemoveAt doesn't skip the next body.
            for (int i = instance.bodies.Count-1; i >= 0; i--)
            {
                dif = instance.bodies[i].position - source;
                // This range test uses full 3D distance; only the falloff below ignores height.
                if (dif.magnitude < 100f)
                {
                    dif.y = 0f;
                    if (dif.magnitude > 1f)
                    {
                        // Beyond 1 unit the force falls off as 1/distance: power 15, pushPower 1
                        // at 5 units gives 3, and within 1 unit the full 15 applies.
                        defPower = power * instance.pushPower / dif.magnitude;
                    }
                    else
                        defPower = power * instance.pushPower;
                    // newVector picks dir or its reverse to suit the body's side of the source,
                    // and gravity adds a fixed downward velocity on each call.
                    instance.bodies[i].velocity += newVector(dir, instance.bodies[i].position, source) * defPower + Vector3.down*instance.gravity;
                }
                else
                {
                    Destroy(instance.bodies[i].gameObject);
                    instance.bodies.RemoveAt(i);
                }
            }

            dif = PlayerGlobal.instance.transform.position - source;
            if (dif.magnitude < 100f)
            {
                dif.y = 0f;
                if (dif.magnitude > 1f)
                {
                    // The player gets a fifth of the force, falling off with squared distance: at
                    // 5 units, 15 × 1 × 0.2 / 25 = 0.12, added straight to position.
                    defPower = power * instance.pushPower *0.2f / dif.sqrMagnitude;
                }
                else
                    defPower = power * instance.pushPower * 0.2f;
                PlayerGlobal.instance.transform.position += newVector(dir, PlayerGlobal.instance.transform.position, source) * defPower;
            }
        }
    }

    public static void Pulse(Vector3 source, float power)
    {
        if (instance)
        {
            Vector3 dif;
            float defPower;
            for (int i = instance.bodies.Count - 1; i >= 0; i--)
            {
                dif = instance.bodies[i].position - source;
                if (dif.magnitude < 100f)
                {
                    dif.y = 0f;
                    if (dif.magnitude > 1f)
                    {
                        defPower = power * instance.pushPower / dif.magnitude;
                    }
                    else
                        defPower = power * instance.pushPower;
                    // dif has y zeroed, so the pulse is purely horizontal.
                    instance.bodies[i].velocity += dif.normalized * defPower;
                }
                else
                {
                    Destroy(instance.bodies[i].gameObject);
                    instance.bodies.RemoveAt(i);
                }
            }
        }
    }
    private static Vector3 newVector(Vector3 dir, Vector3 p, Vector3 o)
    {
        // Compares dir with the direction from the source to the body; when they point apart, dir
        // is turned 180° about Y.
        if(Vector3.Dot(dir, (p-o).normalized)>0f)
        {
            return dir;
        }
        return Quaternion.Euler(0f, 180f, 0f) * dir;
    }
}
