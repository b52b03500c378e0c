/*
 * A damageable sceptre that sends a growing ring pulse across a set of frog tiles and has the
 * floor rebuild the missing ones. A qualifying hit, ForceQuietPulse or an already unlocked key
 * sets radius to 0. Update then grows the radius by speed per second up to maxRadius, passing the
 * ring centre and radius to every tile and to the pulse material. While emit is set, Update also
 * asks the floor to regenerate tiles within radius + 5 until a call finds none missing. updateGlow
 * lights the glow meshes whenever any tile is gone, and that lit state is one condition for a hit
 * to start a pulse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FrogSeptre : DamageableCharacter
{
    //Trigger a ring around this object
    private float radius = 100;
    public float maxRadius = 100;
    public FrogFloorHinge floor;

    public float speed;

    public Material regenMaterial;

    public MeshRenderer pulse;

    private bool emit;

    public MeshRenderer[] glowMesh;
    /// <summary>
    /// _Glow values for the glow meshes: onGlow when some tile is missing, offGlow when all are
    /// present.
    /// </summary>
    private float onGlow = 4;
    private float offGlow = 0.5f;

    private float startHeight;
    private Vector3 pulseOrigin;
    private Quaternion pulseIdentity;

    private BaseKey key;

    private MaterialPropertyBlock _props;

    void Awake()
    {
    }
    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();

        startHeight = pulse.transform.position.y;
        // Fixed rotation for the pulse mesh, applied on each pulsing frame.
        pulseIdentity = Quaternion.Euler(90, 0, 0);
        pulse.enabled = false;
        pulse.gameObject.SetActive(true);

        _props = new MaterialPropertyBlock();
        for (int i = 0; i < glowMesh.Length; i++)
        {
            glowMesh[i].GetPropertyBlock(_props);
            propertyBlock.SetFloat("_Glow", onGlow);
            glowMesh[i].SetPropertyBlock(propertyBlock);
        }

        loadKey();
    }

    void loadKey()
    {
        // If the parent has a key that is already unlocked, the pulse restarts at load without
        // showing the pulse mesh. Every tile is force-reset and marked externallyUnlocked, so
        // FrogTile.Start skips its own setup.
        key = transform.parent.GetComponent<BaseKey>();
        if (key && key.IsUnlocked())
        {
            Debug.Log("LOADED SPETRE KEY!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            emit = true;
            radius = 0;
            pulseOrigin = transform.position;
            pulseOrigin.y = startHeight;
            pulse.material.SetFloat("_Radius", radius);
            pulse.material.SetVector("_SourcePoint", pulseOrigin);
            pulse.material.SetFloat("_RimWidth", 0.1f * (1 - radius / maxRadius));

            for(int i = 0; i < tileList.Length; i++)
            {
                Debug.Log("UNLOCK TILE: " +  tileList[i].name);
                tileList[i].Reset(true);
                tileList[i].SetOrigin(pulseOrigin, radius);
                tileList[i].externallyUnlocked = true;
            }
        }
    }

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1)
    {
        Debug.Log("Septre Damage: " + type);
        // Explosion and fire hits are refused with false; any other hit returns true whether or
        // not it starts a pulse.
        if (type == Damageable.DamageType.Explosion || type == Damageable.DamageType.Fire)
            return false;

        Vector3 dif = transform.position - PlayerGlobal.instance.transform.position;

        // The range check uses 55 or maxRadius, whichever is larger; for example, maxRadius 80
        // gives 80.
        float lockDistance = 55;
        if (maxRadius > lockDistance)
            lockDistance = maxRadius;

        // A pulse starts only with the player in range, no pulse already growing, and at least one
        // tile missing.
        if (dif.magnitude <= lockDistance && radius >= maxRadius && isOnAlready)
        {
            base.ReceiveDamage(0, 0, transform.position, transform.position);
            emit = true;
            radius = 0;
            pulse.enabled = true;
            pulseOrigin = transform.position;
            pulseOrigin.y = startHeight;
            pulse.material.SetFloat("_Radius", radius);
            pulse.material.SetVector("_SourcePoint", pulseOrigin);
            // The rim narrows as the ring grows: 0.1 at radius 0, 0.05 at half of maxRadius, 0 at
            // maxRadius.
            pulse.material.SetFloat("_RimWidth", 0.1f * (1 - radius / maxRadius));

            ScreenFade.instance.fadeColor = flashColor;
            ScreenFade.instance.FadeIn(0.07f);


            SoundEngine.Event("SwampKingScepterPulse", this.gameObject);


            if (key != null) key.Unlock();


            for (int i = 0; i < tileList.Length; i++)
            {
                tileList[i].Reset();
                tileList[i].SetOrigin(pulseOrigin, radius);
            }
        }

        return true;
    }

    /// <summary>
    /// Does the same tile reset and ring restart as a hit, but without enabling the pulse mesh, the
    /// screen flash or the sound.
    /// </summary>
    public void ForceQuietPulse()
    {
        if (key != null) key.Unlock();


        pulseOrigin = transform.position;
        pulseOrigin.y = startHeight;
        radius = 0;

        for (int i = 0; i < tileList.Length; i++)
        {
            tileList[i].Reset();
            tileList[i].SetOrigin(pulseOrigin, radius);
        }

        emit = true;
        radius = 0;
    }

    public FrogTile[] tileList;

    private bool isOnAlready;
    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        updateGlow();

        if (radius < maxRadius)
        {
            Debug.Log("IS PULSING: " + radius);
            // For example, speed 50 with maxRadius 100 grows the ring over two seconds.
            radius += speed * Time.deltaTime;
            for (int i = 0; i < tileList.Length; i++)
            {
                tileList[i].SetOrigin(pulseOrigin, radius);
            }

            pulse.material.SetFloat("_Radius", radius);
            pulse.material.SetVector("_SourcePoint", pulseOrigin);
            pulse.material.SetFloat("_RimWidth", 0.1f * (1 - radius / maxRadius));
            pulse.transform.position = pulseOrigin;
            pulse.transform.rotation = pulseIdentity;

            if (radius >= maxRadius)
            {
                pulse.enabled = false;
            }
        }

        if(emit)
        {
            if(floor != null)
            {
                // The extra 5 units widen the regeneration area beyond the ring. emit stays set
                // until a call finds no inactive tile anywhere on the floor.
                if(floor.RegenerateTiles(transform.position, radius + 5))
                {
                    emit = false;
                }
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;

        // 32 segments of 11.25 degrees make a full 360 degree circle of maxRadius around world up.
        float n_ANGLE = 11.25f;
        for (var i = 0; i < 32; i++)
        {
            Vector3 segStart = Quaternion.Euler(0, i * n_ANGLE, 0) * transform.right * maxRadius;
            Vector3 segEnd   = Quaternion.Euler(0, (i+1) * n_ANGLE, 0) * transform.right * maxRadius;
            Gizmos.DrawLine(transform.position + segStart, transform.position + segEnd);
        }
    }

    void updateGlow()
    {
        bool on = false;
        for (int i = 0; i < tileList.Length; i++)
        {
            if(!tileList[i].IsActive())
            {
                on = true;
                break;
            }
        }

        // Materials are written only when the lit state changes.
        if (isOnAlready != on)
        {
            for (int i = 0; i < glowMesh.Length; i++)
            {
                glowMesh[i].GetPropertyBlock(_props);
                propertyBlock.SetFloat("_Glow", on ? onGlow : offGlow);
                glowMesh[i].SetPropertyBlock(propertyBlock);
            }
        }


        isOnAlready = on;
    }

    /// <summary>
    /// Shared across instances and reused between calls, so picking a position does not allocate a
    /// new list each time.
    /// </summary>
    static List<Vector3> pList;
    /// <summary>
    /// Returns the position of a random tile that is present and active, or the sceptre's own
    /// position when there is none.
    /// </summary>
    public Vector3 GetValidTilePos()
    {
        if (pList == null)
            pList = new List<Vector3>();
        else
            pList.Clear();

        for(int i = 0; i < tileList.Length; i++)
        {
            if(tileList[i] != null && tileList[i].IsActive())
            {
                pList.Add(tileList[i].transform.position);
            }
        }
        if (pList.Count > 0)
        {
            int id = UnityEngine.Random.Range(0, pList.Count);
            return pList[id];
        }

        return transform.position;
    }
}
