/*
 * Implements two groups of mushroom platforms, chosen by the bool type, where a hit on any one
 * flips which group is raised. Every instance joins a static list. The static currentType names
 * the raised group, and FlipMushrooms toggles it and tells each platform to grow or drop.
 * FixedUpdate eases each stem's y scale toward maxHeight or minHeight and keeps the cap sitting on
 * the stem.
 */
using System.Collections.Generic;
using UnityEngine;

public class MushroomPlatform : Damageable
{
    public Transform platform;
    public Transform stem;
    public float speed;
    public float minHeight;
    public float maxHeight;
    public bool type;

    private Vector3 platformPos;
    private Vector3 stemScale;

    private float yScale;
    private bool up;
    /// <summary>
    /// Shared by all instances. OnDestroy removes entries so that flips skip destroyed platforms.
    /// </summary>
    private static List<MushroomPlatform> mushroomList = new List<MushroomPlatform>();
    /// <summary>
    /// Static, so a platform created later compares its type against the current state in Start and
    /// joins the right group.
    /// </summary>
    private static bool currentType;

    // Start is called before the first frame update
    protected override void Start()
    {
        mushroomList.Add(this);
        if(type == currentType)
        {
            GrowUp();
        }
        else
        {
            DropDown();
        }
        base.Start();
        // The stem starts at maxHeight; if the platform is dropping, FixedUpdate then eases it
        // down.
        platformPos = new Vector3(0, maxHeight * 4, 0);
        stemScale = new Vector3(1, 2, 1);
        stemScale.y = yScale = maxHeight;


        // The first cap position comes from the stem's authored scale plus one. From the first
        // FixedUpdate onward it follows yScale instead.
        platformPos.y = stem.localScale.y * 4 + 1;
        platform.transform.localPosition = platformPos;
    }

    private void OnDestroy()
    {
        mushroomList.Remove(this);
    }


    // Update is called once per frame
    void FixedUpdate()
    {
        if(up)
        {
            // Lerping by fixedDeltaTime * speed approaches the target exponentially and never
            // lands exactly on it.
            yScale = Mathf.Lerp(yScale, maxHeight, Time.fixedDeltaTime * speed);
        }
        else
        {
            yScale = Mathf.Lerp(yScale, minHeight, Time.fixedDeltaTime * speed);

        }

        stemScale.y = yScale;

        // Example: a yScale of 2 puts the cap at local y 8, four units of height per unit of stem
        // scale.
        platformPos.y = stemScale.y * 4;

        stem.transform.localScale = stemScale;
        platform.transform.localPosition = platformPos;
    }

    /// <summary>
    /// Any hit flips every platform, whatever its damage or type, and is reported as received.
    /// </summary>
    public override bool ReceiveDamage(float dmg, float poiseDmg, Vector3 originPos, Vector3 hitPos, DamageType type = DamageType.Standard, float hitForce = 1)
    {
        Debug.Log("Hit SHROOM");
        FlipMushrooms();
        return true;
    }

    public void DropDown()
    {
        up = false;
    }

    public void GrowUp()
    {
        up = true;
    }

    public static void FlipMushrooms()
    {
        currentType = !currentType;
        for(int i = 0; i < mushroomList.Count; i++)
        {
            if (mushroomList[i].type == currentType)
            {
                mushroomList[i].GrowUp();

            }
            else
            {
                mushroomList[i].DropDown();
            }
        }
    }
}
