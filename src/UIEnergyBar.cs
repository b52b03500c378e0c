/*
 * Builds and drives a row of health blocks. On start it reads the stored maximum from the save
 * data, using baseMaxHealth unless the stored value is above 1. SetPermanentHP rebuilds the
 * blocks, chains each new block to the one before it, and writes the maximum back to the save data
 * and to PlayerGlobal. Every fixed step the bar counts the charged blocks, marks the highest
 * charged one as last, and eases the shared tint toward the full, medium or one-health colour.
 * Gains fill the leftmost empty block and losses empty the rightmost charged one, so the charged
 * blocks stay a left-aligned run.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEnergyBar : MonoBehaviour
{
    public int baseMaxHealth = 3;
    public Color color;
    public Color medHpColor;
    public Color oneHpColor;
    private Color currentColor;
    public GameObject energyBlockPrefab;
    /// <summary>
    /// Number of blocks built by SetPermanentHP; HasMaxCharge reads blocks[maxHealth-1], so this
    /// must not exceed the block count.
    /// </summary>
    private int maxHealth;
    private int currentHealth;
    private UIEnergyBlock[] blocks;
    /// <summary>
    /// Cooldown that lets GainCharge fill at most one block per 0.1 seconds.
    /// </summary>
    private float hitTimer;
    public Vector2 sizePerBlock;
    private int hp;

    void Start()
    {
        maxHealth = baseMaxHealth;
        int hpData = GameSave.GetSaveData().GetCountKey("max_hp");
        Debug.Log("LOAD HP: "+hpData);
        if(hpData>1)
        {
            maxHealth = hpData;
        }
        SetPermanentHP(maxHealth);

        currentHealth = maxHealth;
    }

    /// <summary>
    /// Collects the current block children and widens the bar to fit them, e.g. 4 blocks of width
    /// 30 give 4*30+40 = 160. It then resets every block to the full-health colour.
    /// </summary>
    void initialise()
    {
        RectTransform rt = GetComponent<RectTransform>();
        blocks = GetComponentsInChildren<UIEnergyBlock>();

        if(rt)
        {
            rt.sizeDelta = new Vector2(blocks.Length*sizePerBlock.x + 40.0f,sizePerBlock.y);
        }

        currentColor = color;

        for(int i=0;i<blocks.Length;i++)
        {
            blocks[i].SetColor(color);
        }
    }

    public void SetPermanentHP(float count = 1)
    {
        maxHealth=(int)count;
        currentHealth = maxHealth;

        Debug.Log("Set hp: "+count);

        if(energyBlockPrefab)
        {
            // DestroyImmediate is needed because initialise collects the children later in this
            // same call; a deferred Destroy would leave the old blocks in that list.
            for(int i=transform.childCount-1;i>=0;i--)
            {
                DestroyImmediate(transform.GetChild(i).gameObject);
            }

            Debug.Log("ChildCount: "+transform.childCount);

            UIEnergyBlock prevBlock = null;

            // Each new block is given the previous one, so it only starts filling once its
            // neighbour is mostly full, which gives a left-to-right cascade.
            for(int i=0;i<count;i++)
            {
                GameObject go = Instantiate(energyBlockPrefab,this.transform);

                if(go)
                {
                    UIEnergyBlock b = go.GetComponent<UIEnergyBlock>();

                    if(b)
                    {
                        b.SetPreviousBlock(prevBlock);
                    }

                    prevBlock = b;
                }
            }

            Debug.Log("New ChildCount: "+transform.childCount);
        }

        initialise();

        GameSave.GetSaveData().SetCountKey("max_hp",(int)count);
        PlayerGlobal.instance.SetMaxHP(maxHealth);
    }

    void FixedUpdate()
    {
        hp = GetChargeCount();

        if(hitTimer > 0.0f)
        {
            hitTimer-=Time.fixedDeltaTime;
        }

        updateLastBlock();

        // Example: 2 of 4 blocks gives 0.5, which is below 0.7, so the tint heads for medHpColor;
        // at 1 block or none, the one-health colour takes priority.
        float multiplier = (float)hp/(float)maxHealth;

        if(hp<=1)
        {
            // Each step moves the colour fixedDeltaTime*5 of the remaining distance, e.g. 0.1 at a
            // 0.02 second step, so it settles over several steps instead of snapping.
            currentColor = Color.Lerp(currentColor,oneHpColor,Time.fixedDeltaTime*5.0f);
        } else if(multiplier<0.7f)
        {
            currentColor = Color.Lerp(currentColor,medHpColor,Time.fixedDeltaTime*5.0f);
        } else
        {
            currentColor = Color.Lerp(currentColor,color,Time.fixedDeltaTime*5.0f);
        }

        for(int i=0;i<blocks.Length;i++)
        {
            blocks[i].SetColor(currentColor);
        }
    }

    public void GainCharge()
    {
        if(hitTimer <= 0.0f)
        {
            hitTimer = 0.1f;
            UIEnergyBlock b = getFirstUnchargedBlock();
        
            if(b)
            {
                b.GainCharge();
            }
        }
    }

    /// <summary>
    /// Empties c blocks from the right; removals beyond the last charged block find nothing and do
    /// nothing.
    /// </summary>
    public void LoseCharge(int c = 1)
    {
        for(int i=0;i<c;i++)
        {
            UIEnergyBlock b = getLastBlock();

            if(b)
            {
                b.UseCharge();
            }
        }     
    }

    public void RestoreAll()
    {
        for(int i=0;i<blocks.Length;i++)
        {
            if(!blocks[i].HasCharge())
            {
                blocks[i].GainCharge();
            }
        }      
    }

    /// <summary>
    /// Only the first block is checked; because charges stay a left-aligned run, it is charged
    /// whenever any block is.
    /// </summary>
    public bool HasCharge()
    {
        return blocks[0].HasCharge();
    }

    /// <summary>
    /// Returns one past the highest charged index, e.g. blocks 0 and 1 charged gives 2.
    /// </summary>
    public int GetChargeCount()
    {
        for(int i=blocks.Length-1;i>=0;i--)
        {
            if(blocks[i].HasCharge())
            {
                return i+1;
            }
        }

        return 0;
    }

    public void SetHealthBonus(int h)
    {
        maxHealth = baseMaxHealth+h;

        SetPermanentHP(maxHealth);
    }

    /// <summary>
    /// Leaves exactly the first value blocks charged; each emptied block gets a full glow that
    /// fades over 0.15 seconds.
    /// </summary>
    public void SetValue(int value)
    {
        for(int i=0;i<blocks.Length;i++)
        {
            if(i < value)
            {
                blocks[i].GainCharge();
            }
            else
            {
                blocks[i].UseCharge();
                blocks[i].SetFullGlow(1.0f,0.15f);
            }
        }
    }

    public UIEnergyBlock GetLastHP()
    {
        return getLastBlock();
    }

    UIEnergyBlock getLastBlock()
    {
        for(int i=blocks.Length-1;i>=0;i--)
        {
            if(blocks[i].HasCharge())
            {
               return blocks[i];
            }
        }

        return null;
    }

    UIEnergyBlock getFirstUnchargedBlock()
    {
        for(int i=0;i<blocks.Length;i++)
        {
            if(!blocks[i].HasCharge())
            {
                return blocks[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Scans from the right: the first charged block found is flagged as last, and it pulses when
    /// one health or less remains. All other blocks are cleared.
    /// </summary>
    void updateLastBlock()
    {
        bool found = false;

        for(int i=blocks.Length-1;i>=0;i--)
        {
            if(!found)
            {
                if(blocks[i].HasCharge())
                {
                    blocks[i].SetIsLast(true,hp<=1);
                    found = true;
                }
                else
                {
                    blocks[i].SetIsLast(false,false);
                }
            }
            else
            {
                blocks[i].SetIsLast(false,false);
            }
        }
    }

    public bool HasMaxCharge()
    {
        return blocks[maxHealth-1].HasCharge();
    }

    public int GetMaxHealth()
    {
        return maxHealth;
    }
}
