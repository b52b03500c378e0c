/*
 * One block of the bar, which animates its own fill, glow and scale through a private copy of its
 * Image material. LateUpdate fills the block over fillTime once it is charged and its previous
 * block is mostly full, and drains it twice as fast when it is uncharged. It then decays the flash
 * glow, pushes fill, position and glow to the shader, and sets the scale. The owning bar calls
 * SetIsLast every step; the last charged block brightens after a 0.25 second delay and, at one
 * health, pulses in size.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEnergyBlock : MonoBehaviour
{
    private bool charged = true;
    private Color color;
    private float fillTween;
    public float fillTime = 0.3f;
    private Image img;
    private Material material;
    private RectTransform rTrans;
    private UIEnergyBlock previousBlock;
    public GameObject empty;
    private float glowValue;
    private float glowFadeTime;
    private float lastBarMultiplier = 1.0f;
    private float lastBarAdditionalGlow;
    private bool isLast;
    private float lastTween;
    private float reactionTween;
    private bool shouldPulse;
    private float pulseTimer;
    private float usePulseTimer;
    private const float maxPulseTime = 0.5f;
    private float pulseScale = 0.1f;
    private Vector2 pivot;

    void Start()
    {
        rTrans = GetComponent<RectTransform>();
        img = GetComponent<Image>();

        // The copy keeps this block's shader values off every other block that shares the same
        // material asset.
        material = Instantiate(img.material);
    }

    void LateUpdate()
    {
        if(charged && (previousBlock == null || previousBlock.IsFull()))
        {
                    if(fillTween < 1.0f)
                    {
                        fillTween += Time.deltaTime/fillTime;
                        // The fill snaps to full at 0.85, so with fillTime 0.3 a block completes
                        // after about 0.26 seconds. It then flashes a glow of 1 that fades over
                        // 0.3 seconds.
                        if(fillTween >= 0.85f)
                        {
                            fillTween = 1.0f;
                            SetFullGlow(1.0f,0.30f);
                            material.SetFloat("_MaxDistance",200);
                        }
                    }
        }
        else if(fillTween > 0.0f)
        {
            // Draining uses half of fillTime, e.g. 0.15 seconds from full to empty at the default.
            fillTween-=Time.deltaTime/(fillTime*0.5f);
            if(fillTween < 0.0f)
            {
                fillTween = 0.0f;
            }

            material.SetFloat("_MaxDistance",2);
        }

        if(glowValue > 0.0f)
        {
            glowValue -= (Time.deltaTime)/glowFadeTime;
        }

        if(glowValue < 0.0f)
        {
            glowValue = 0.0f;
        }

        updateLastBlockGlow();
        updateShader();
    }

    void updateLastBlockGlow()
    {
        // reactionTween is reset when the block newly becomes last, which holds the last-block
        // glow still for 0.25 seconds before it starts easing in.
        if(reactionTween>=1.0f)
        {
            if(isLast && fillTween>= 1.0f)
            {
                if(lastTween < 1.0f)
                {
                    lastTween+=(Time.deltaTime/0.25f);
                }
                if(lastTween>1.0f)
                {
                    lastTween = 1.0f;
                }
            } else
            {
                if(lastTween > 0)
                {
                    lastTween-=(Time.deltaTime/0.25f);
                }
                if(lastTween < 0)
                {
                    lastTween = 0.0f;
                }
            }

            updatePulse();
        }
        else
        {
            reactionTween+=(Time.deltaTime/0.25f);
        }
    }

    public void SetColor(Color c)
    {
        // The image is fetched here because the bar may colour freshly instantiated blocks before
        // their Start has run.
        if(img==null)
            img = GetComponent<Image>();

        img.color = color = c;
    }

    public bool HasCharge()
    {
        return charged;
    }

    public void UseCharge()
    {
        charged = false;

        Color c = color;

        if(empty)
        {
            empty.SetActive(true);
        }
  
        img.enabled = false;
        c.a = 0.0f;

        img.color = c;
    }

    public void GainCharge()
    {
        charged = true;

        Color c = color;

        img.enabled = true;
        if(empty)
        {
            empty.SetActive(false);
        }
        
        c.a = 1.0f;
        img.color = c;
    }

    /// <summary>
    /// The 0.7 threshold lets the next block begin filling before this one snaps full, so
    /// neighbouring fills overlap.
    /// </summary>
    public bool IsFull()
    {
        return fillTween >= 0.7f;
    }

    void updateShader()
    {
        material.SetFloat("_PercentFill",fillTween);
        material.SetVector("_SpritePosition",rTrans.position);
        material.SetFloat("_OverallGlow",glowValue + (lastBarAdditionalGlow*lastTween));

        // SetIsLast zeroes lastBarMultiplier, so once the bar drives the block, its scale comes
        // from the pulse alone. For example, a pulse value of 0.5 gives 1*(1+0.5*0.1) = 1.05.
        float scale = ((1.0f + (lastBarMultiplier*lastTween)))*(1+(usePulseTimer*pulseScale));

        transform.localScale = Vector3.one*scale;

        img.material = material;
    }

    public void SetPreviousBlock(UIEnergyBlock pb)
    {
        previousBlock = pb;
    }

    public void SetFullGlow(float value = 1.0f,float fadeTime = 0.4f)
    {
        glowValue = value;
        glowFadeTime = fadeTime;
    }

    public void SetIsLast(bool value, bool oneHp=false)
    {
        lastBarMultiplier = 0;

        if(isLast == false && value==true)
        {
            
            reactionTween = 0.0f;
        }

        isLast = value;
        lastBarAdditionalGlow = value==true ? 0.25f : 0.0f;

        setPulse(oneHp);
    }

    void setPulse(bool value)
    {
        // Timers are reset only when pulsing was off, so the bar's repeated calls each step leave
        // a running pulse undisturbed.
        if(!shouldPulse)
        {
            usePulseTimer = pulseTimer = 0.0f;
        }

        shouldPulse = value;
    }

    void updatePulse()
    {
        if(shouldPulse)
        {
            // The timer falls from 1 to 0 every 0.5 seconds and wraps back up. This sawtooth
            // swells the block to 1.1 times its size and lets it shrink back.
            pulseTimer-=Time.deltaTime/maxPulseTime;

            if(pulseTimer<0)
            {
                pulseTimer+=1.0f;
            }

            usePulseTimer = pulseTimer;

            if(usePulseTimer<0)
            {
                usePulseTimer = 0.0f;
            }
        }
    }
}
