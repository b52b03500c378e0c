/*
 * Moves a bone out to the player's last UI health block, shakes it, takes one health and brings
 * the bone back, dropping a health pickup on the way.
 */
using UnityEngine;

public class Wall4HpGrabber : MonoBehaviour
{
    public Transform bone;
    public GameObject hpPickupPrefab;

    bool grabbing;
    bool returning;

    Vector3 uiPos;
    Vector3 startPos;
    Vector3 endPos;
    float grabTween;
    float grabTime = 1f;

    Vector3 intitialHpPos;

    bool shouldDropHP;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // grabTween rises by 1/grabTime per second. Up to 1 the bone travels to the last block and
        // the block's resting position is recorded. From 1 to 2 the block jitters within ±1 of
        // that position. Past 2 it is restored and the steal completes.
        if (grabbing) 
        {
            grabTween += Time.deltaTime / grabTime;
            UIEnergyBlock hp = UIHealthEnergyBar.instance.GetLastHP();
            uiPos = hp.transform.position;
            bone.position = Vector3.Lerp(startPos, uiPos, grabTween);
            if(grabTween >= 1)
            {
                hp.transform.localPosition = intitialHpPos + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f);
            }
            else
            {
                intitialHpPos = hp.transform.localPosition;
            }
            if(grabTween > 2)
            {
                hp.transform.localPosition = intitialHpPos;
                completeSteal();
            }
        }
        else if (returning)
        {
            // The bone returns from the block to its start over one second. Past the halfway point
            // the pickup is dropped, once.
            if (grabTween < 1)
            {
                grabTween += Time.deltaTime;
                bone.position = Vector3.Lerp(endPos, startPos, grabTween);
                if(grabTween > 0.5f)
                {
                    if(shouldDropHP)
                        dropHp();
                }
            }
            else
            {
                returning = false;
            }
        }
    }

    /// <summary>
    /// Calls made during a grab are ignored, so the grab is not restarted.
    /// </summary>
    public void StartGrab()
    {
        if (!grabbing)
        {
            startPos = bone.position;
            grabbing = true;
            grabTween = 0f;
        }
    }

    void completeSteal()
    {
        DamageablePlayer player = PlayerGlobal.instance.GetComponent<DamageablePlayer>();
        if (player)
        {
            // Removes one health and marks a pickup for the return trip. Without a
            // DamageablePlayer the bone returns with no drop.
            player.AddHealth(-1);
            shouldDropHP = true;
            
        }
        returning = true;
        endPos = bone.position;
        grabTween = 0f;
        grabbing = false;
    }

    public bool IsGrabbing()
    {
        return grabbing;
    }

    void dropHp()
    {
        if (hpPickupPrefab)
        {
            // The flag is cleared only when a prefab exists. The pickup appears 20 units above
            // this object with a horizontal offset of up to 5 units.
            shouldDropHP = false;
            Vector3 randomOffset = new Vector3(Random.Range(-5f, 5f), 20f, Random.Range(-5f, 5f));
            Instantiate(hpPickupPrefab, transform.position + randomOffset, Quaternion.identity);
        }
    }
}
