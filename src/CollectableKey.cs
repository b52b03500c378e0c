/*
 * A key pickup that, when triggered, rises along jumpCurve, brightens and spins for 1.5 seconds.
 * It then flashes the screen, destroys itself, adds one to the saved count for its KeyType and
 * saves its keyId as collected. The static helpers keep those counts in the save under the enum
 * name, such as "Forest", and Lock_Collectable spends them through UseKey.
 */
using UnityEngine;


public class CollectableKey : ButtonTarget {
    public string keyId;

    public enum KeyType {
        None,
        Forest,
        Fortress,
        Mansion,
        Graveyard,
        World
    }

    public KeyType type;

    public float glow = 30;
    public float maxExtraGlow = 30;

    public AnimationCurve jumpCurve;

    public MeshRenderer glowMesh;
    ItemFloater itemFloat;

    public ParticleSystem explosionParticles;
    public ParticleSystem trailParticles;

    private Vector3 startPos;

    bool collected;

    float destroyTimer;

    Vector3 scale;

    void Start() {
        // An empty keyId skips the saved check, so such a key appears in every session.
        if (keyId != "" && GameSave.currentSave.IsKeyUnlocked(keyId)) {
            Destroy(gameObject);
        }

        if (glowMesh) {
            glowMesh.material.SetFloat("_BaseGlow", glow);
        }

        itemFloat = GetComponentInChildren<ItemFloater>();
    }

    public override void Trigger() {
        base.Trigger();

        // collected stops a second trigger from restarting the animation.
        if (!collected) {
            SoundEngine.Event("KeyCollect", gameObject);
            collected = true;
            destroyTimer = 1;
            startPos = transform.position;

            if (trailParticles) {
                trailParticles.Play();
            }
        }
    }

    void Update() {
        if (destroyTimer > 0) {
            // t runs from 0 to 1 as destroyTimer falls, and the curve value is scaled to a height
            // of up to 5 units above startPos.
            float t = 1f - destroyTimer;
            float h = jumpCurve.Evaluate(t);
            transform.position = startPos + (Vector3.up * h * 5);

            glowMesh.material.SetFloat("_BaseGlow", glow + t * maxExtraGlow);

            // Spin speed grows by 20 times the height per second and is capped at 360.
            itemFloat.rotationSpeed += Time.deltaTime * 20 * h;
            if (itemFloat.rotationSpeed > 360) {
                itemFloat.rotationSpeed = 360f;
            }

            destroyTimer -= Time.deltaTime / 1.5f;
            if (destroyTimer <= 0) {
                if (explosionParticles) {
                    explosionParticles.Play();
                }
                if (trailParticles) {
                    trailParticles.Stop();
                }

                Color c = glowMesh.material.GetColor("_GlowColor");
                c.a = 0.4f;
                ScreenShake.Shake(8, 10);
                ScreenFade.instance.SetColor(c, false);
                ScreenFade.instance.FadeIn(0.3f);

                // Destroy takes effect at the end of the frame, so the count and save below still
                // run.
                Destroy(gameObject);


                GainKey(type);
                GameSave.currentSave.SetKeyState(keyId, true);
                GameSave.SaveGameState();
            }

        }
    }

    public static bool CanUnlock(KeyType t) {
        return GameSave.GetSaveData().GetCountKey(t.ToString()) > 0;
    }

    public static bool UseKey(KeyType t) {
        // The count is reduced only when it is above zero, so it never goes negative here.
        if (CanUnlock(t)) {
            GameSave.GetSaveData().IncreaseCountKey(t.ToString(), -1);
            return true;
        }

        return false;
    }

    public static void GainKey(KeyType t) {
        GameSave.GetSaveData().IncreaseCountKey(t.ToString(), 1);
    }

    public static int KeyCount(KeyType t) {
        return GameSave.GetSaveData().GetCountKey(t.ToString());
    }
}
