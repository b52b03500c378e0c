/*
 * Drops a chandelier once when it is hit. The first hit sets a flag and unlocks an attached key,
 * then Update moves the model and its light from their starting positions to target transforms
 * over fallTime seconds along a curve. When the fall ends, the hanging model is swapped for the
 * dropped one, an impact effect spawns and the screen shakes. If the key is already unlocked at
 * Start, the fall skips straight to its end state.
 */
using UnityEngine;

public class ChandelierDrop : Damageable
{
    public GameObject standardModel;
    public GameObject droppedModel;
    public GameObject impactPrefab;
    public float fallTime;
    public AnimationCurve fallPosition;

    public Light lightSource;
    public Light belowLight;
    Vector3 lightStartPos;
    public Transform lightEndPos;

    bool fallen;

    float timer;

    Vector3 startPos;
    public Transform endPos;

    BaseKey theKey;

    bool done;
    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        // Start positions are captured here, so the lerps in Update always run from the pose
        // placed in the scene.
        startPos = standardModel.transform.position;
        lightStartPos = lightSource.transform.position;
        theKey = GetComponent<BaseKey>();
        if (theKey && theKey.IsUnlocked())
        {
            forceFinished();
        }
    }

    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1)
    {
        // Only the first hit counts and returns true. Later hits return false, so the sound and
        // the key unlock happen once.
        if (!fallen)
        {
            SoundEngine.Event("ChandelierHit", gameObject);
            fallen = true;
            if (theKey)
            {
                theKey.Unlock();
            }
            return true;
        }
        return false;
    }

    // Update is called once per frame
    void Update()
    {
        if (!done && fallen)
        {
            // The timer is normalised progress. With fallTime 2 it rises from 0 to 1 over two
            // seconds, and the curve maps it to the lerp factor.
            timer += Time.deltaTime / fallTime;
            standardModel.transform.position = Vector3.Lerp(startPos, endPos.position, fallPosition.Evaluate(timer));
            lightSource.transform.position = Vector3.Lerp(lightStartPos, lightEndPos.position, fallPosition.Evaluate(timer));
            belowLight.transform.position = lightSource.transform.position;

            if (timer >= 1)
            {
                done = true;
                standardModel.SetActive(false);
                droppedModel.SetActive(true);
                if (impactPrefab)
                {
                    // The impact effect spawns four units below the end point.
                    Instantiate(impactPrefab, endPos.position - (Vector3.up * 4), Quaternion.identity);
                }
                ScreenShake.ShakeXY(6, 16, 12, 0, null);
            }
        }
    }

    void forceFinished()
    {
        timer = 1;
        standardModel.transform.position = endPos.position;
        lightSource.transform.position = lightEndPos.position;
        belowLight.transform.position = lightSource.transform.position;
        done = true;
        standardModel.SetActive(false);
        droppedModel.SetActive(true);
    }
}
