/*
 * Ramps a _Power shader value on every material of the mesh from 0 to 1 after Begin, at speed per
 * second, so speed 0.5 takes 2 seconds. Start and Stop set the value to 0, and ForceOn jumps
 * straight to 1.
 */
using UnityEngine;

public class AvariceGlow : MonoBehaviour
{
    public float speed = 1.0f;
    MeshRenderer mesh;
    bool active;
    float tween;

    void Start()
    {
        mesh = GetComponent<MeshRenderer>();

        if(mesh)
        {
            for(int i=0;i<mesh.materials.Length;i++)
            {
                mesh.materials[i].SetFloat("_Power",0.0f);
            }
        }
    }

    public void Begin()
    {
        active = true;
    }

    public void Stop()
    {
        if(mesh)
        {
            for(int i=0;i<mesh.materials.Length;i++)
            {
                mesh.materials[i].SetFloat("_Power",0.0f);
            }
        }

        active=false;
        tween = 0.0f;
    }

    void Update()
    {
        if(mesh)
        {
            // Materials are written only while the ramp is rising; once tween reaches 1, Update
            // leaves them alone.
            if(active && tween < 1)
            {
                tween+=Time.deltaTime*speed;

                if(tween >= 1)
                {
                    tween = 1;
                }

                for(int i=0;i<mesh.materials.Length;i++)
                {
                    mesh.materials[i].SetFloat("_Power",tween);
                }
            }
        }
    }

    public void ForceOn()
    {
        Begin();

        tween = 1.0f;

        if(mesh)
        {
            for(int i=0;i<mesh.materials.Length;i++)
            {
                mesh.materials[i].SetFloat("_Power",tween);
            }
        }
    }
}
