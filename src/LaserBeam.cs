/*
 * Draws and times the knight's laser. StartLaser saves the room's lights and the ambient colour.
 * While shooting, Update grows the beam, tints the ambient light toward color and dims the other
 * room lights; after StopLaser it fades all of these back. Each frame the beam trails
 * startTransform, aims at aimTarget and is stretched to the first solid surface by a raycast.
 * While shooting it also shakes the screen, emits sparks and damages a player inside aimTarget's
 * death range, setting doneDamage for HitPlayer.
 */
using UnityEngine;

public class LaserBeam : MonoBehaviour
{
    public Transform startTransform;

    public Light mainLight;
    public GameRoom room;
    public Color color;

    public AccelerationAim aimTarget;

    Color oldAmbientColor;

    Light laserHitLight;
    Light[] lights;
    float[] lightIntensities;
    bool[] lightStates;

    Vector3 position;

    bool shoot = false;

    float tween = 0;
    MeshRenderer mesh;

    Vector3 targetPosition;

    /// <summary>
    /// Stays true from the first damaging frame until the next StartLaser or StopLaser.
    /// </summary>
    bool doneDamage = false;

    float shakeTimer = 0;

    float scale = 0;

    void Start()
    {

        mesh = GetComponentInChildren<MeshRenderer>();
        laserHitLight = GetComponentInChildren<Light>();
        mesh.enabled = false;
        laserHitLight.enabled = false;
    }

    void OnDestroy()
    {
    }

    public void StartLaser()
    {
        Debug.Log("!!!!!!!!!!!!!! START LASER");
        doneDamage = false;
        // Saves the light and ambient values only when the last fade has fully finished, so a
        // restart partway through a fade does not store dimmed values as the originals.
        if (tween <= 0)
        {
            oldAmbientColor = RenderSettings.ambientLight;
        }

        shoot = true;
        mesh.enabled = true;
        scale = 0;

        position = startTransform.position;

        if (tween <= 0)
        {
            room = GameRoom.currentRoom;
            lights = room.GetComponentsInChildren<Light>();

            lightIntensities = new float[lights.Length];
            lightStates = new bool[lights.Length];

            for (int i = 0; i < lights.Length; i++)
            {
                lightIntensities[i] = lights[i].intensity;
                lightStates[i] = lights[i].enabled;
            }
        }

        transform.LookAt(aimTarget.transform);

        ScreenShake.Recoil(transform.forward, 25, 8);
        // Delays the steady per-frame recoil by 0.075 s after the first kick.
        shakeTimer = 0.075f;

        SoundEngine.Event("KnightLaserFire", gameObject);
    }

    void Update()
    {

        if (shoot)
        {

            if (scale < 1)
            {
                // The beam width reaches full size in about 0.125 s.
                scale += Time.deltaTime * 8;
            }

            if (scale > 1)
            {
                scale = 1;
            }

            if (tween < 1)
            {
                // Moves toward 1 by a Time.deltaTime fraction each frame, so it gets close to 1
                // without landing on it.
                tween = Mathf.Lerp(tween, 1, Time.deltaTime * 1);
            }

            RenderSettings.ambientLight = Color.Lerp(oldAmbientColor, color * Random.Range(0.8f, 1f), tween);

            float val = 1 - tween;

            for (int i = 0; i < lights.Length; i++)
            {
                // The main light and the beam's own hit light are never dimmed.
                if (lights[i] != mainLight && lights[i] != laserHitLight)
                {

                    lights[i].intensity = lightIntensities[i] * val;
                    // Lights dimmed to 0.01 or below are also switched off.
                    if (lights[i].intensity <= 0.01f)
                    {
                        lights[i].enabled = false;
                    }
                }
            }

            laserHitLight.enabled = true;

            updateLaserHit(true);
        }
        else
        {
            if (scale > 0)
            {
                scale -= Time.deltaTime * 4;

                if (scale <= 0)
                {
                    mesh.enabled = false;
                    scale = 0;
                }

                updateLaserHit(false);
            }

            if (tween > 0)
            {
                // The fade is linear, at most one second long, and sets intensities back to (1 -
                // tween) of their saved values and restores each light's saved enabled state.
                tween -= Time.deltaTime * 1;

                if (tween <= 0)
                {
                    tween = 0;
                }

                RenderSettings.ambientLight = Color.Lerp(oldAmbientColor, color, tween);

                float val = 1 - tween;

                for (int i = 0; i < lights.Length; i++)
                {
                    if (lights[i] != mainLight && lights[i] != laserHitLight)
                    {
                        lights[i].intensity = lightIntensities[i] * val;
                        lights[i].enabled = lightStates[i];
                    }
                }
            }
        }
    }

    public void StopLaser()
    {
        Debug.Log("!!!!!!!! STOP LASER");
        doneDamage = false;
        shoot = false;

        laserHitLight.enabled = false;

        chromaticAbberation(0);
        SoundEngine.Event("KnightLaserStop", gameObject);
    }

    private void LateUpdate()
    {

        // The origin moves toward its anchor by 6 * Time.deltaTime each frame, so the beam lags a
        // moving anchor a little.
        position = Vector3.Lerp(position, startTransform.position, Time.deltaTime * 6);

        transform.position = position;
        transform.LookAt(aimTarget.transform);

    }


    void updateLaserHit(bool fully = true)
    {
        RaycastHit hit;

        // Casts up to 100 units against the solid layers; with no hit, the beam keeps its last
        // scale.
        if (Physics.Raycast(transform.position, transform.forward, out hit, 100, Globals.instance.solidLayers))
        {
            // X and Y set the beam width from scale, and Z stretches the beam to the hit distance.
            transform.localScale = new Vector3(scale, scale, hit.distance);
            laserHitLight.transform.position = hit.point + Vector3.up * 0.5f;


        }

        if (fully)
        {
            if (shakeTimer <= 0)
            {
                ScreenShake.Recoil(transform.forward, 2, 6);
            }
            else
            {
                shakeTimer -= Time.deltaTime;
            }

            aimTarget.EmitSparks(5, transform.rotation.eulerAngles.y);

            if (aimTarget.InDeathRange(PlayerGlobal.instance.transform.position))
            {
                // Damage is applied on every frame that the player stays in range.
                doDamage();
            }

            chromaticAbberation(Random.Range(0.7f, 1));
        }
    }

    void chromaticAbberation(float value)
    {
    }

    void doDamage()
    {
        doneDamage = true;

        DamageablePlayer player = PlayerGlobal.instance.GetComponent<DamageablePlayer>();
        if (player)
        {
            player.ReceiveDamage(1, 5, aimTarget.transform.position, aimTarget.transform.position + transform.forward, Damageable.DamageType.Standard, 2);
        }
    }

    public bool HitPlayer()
    {
        return doneDamage;
    }
}
