/*
 * Fades a full-screen Image, or a second Image under the UI, between clear and fadeColor over a
 * given time, optionally shaped by an AnimationCurve. The object survives scene loads. When the
 * static storedFadeColor has alpha, Awake and Start adopt it, so a fader created in a new scene
 * starts covered. A static lock blocks new fade-outs and colour changes until a fade-in completes
 * or UnLockFade is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenFade : MonoBehaviour
{
    public static ScreenFade instance;
    public static Color storedFadeColor;
    
    public Color fadeColor;
    
    public bool additive;

    public Image underUI;
    
    private Image img;
    
    /// <summary>
    /// Seconds left in the current fade; zero or less means idle, which IsFading reports.
    /// </summary>
    private float timer;
    
    /// <summary>
    /// Coverage from 0 (clear) to 1 (the full alpha of fadeColor).
    /// </summary>
    private float percent;
    
    private float maxTime;
    
    private bool fadeIn;

    /// <summary>
    /// Set by FadeOut(startFaded): the fade-out covers the screen fully from its first frame.
    /// </summary>
    private bool startFaded;

    /// <summary>
    /// Set by FadeIn(autoFadeBack): once the fade-in completes, a fade-out of the same time follows.
    /// </summary>
    private bool autoFadeBack;
    
    private AnimationCurve useCurve;

    public bool isInitialised;


    /// <summary>
    /// Start sets this to 2, so an active fade holds its timer for two frames before counting down.
    /// </summary>
    private int firstFrame; // fix for weird fade in issue on scene change

    /// <summary>
    /// Static, so the lock is shared by every fader and persists across scenes.
    /// </summary>
    private static bool fadeLocked;

    public bool overrideFade;

    private void Awake()
    {
        instance = this;
        // The stored colour is put on the image in Awake, so the first rendered frame already
        // shows it.
        if (storedFadeColor.a > 0)
        {
            fadeColor = storedFadeColor;
            img = GetComponent<Image>();
            if (img)
            {
                img.color = fadeColor;
            }
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    // Use this for initialization
    void Start ()
    {
        if (storedFadeColor.a > 0)
        {
            fadeColor = storedFadeColor;
        }
        img = GetComponent<Image>();

        if (isInitialised)
        {
            FadeIn(0.5f);
        }
        Debug.Log("Start() Fader :  " + fadeColor.ToString());

        firstFrame = 2;

        

        DontDestroyOnLoad(gameObject);
    }


    /// <summary>
    /// Zero alpha means nothing is stored; Awake and Start test only the alpha.
    /// </summary>
    void clearStoredColor()
    {
        storedFadeColor = Color.black;
        storedFadeColor.a = 0;
    }

    public void ClearStoredFadeColor()
    {
        clearStoredColor();
    }

    void Update ()
    {
        if (timer > 0)
        {
            if (firstFrame > 0)
            {
                firstFrame--;
            } else
            {
                timer -= Time.deltaTime;
            }
            // Example of a 2 s fade-out: after 0.5 s the timer is 1.5, percent is 0.75 and then
            // inverted to 0.25, so the image shows a quarter of fadeColor's alpha.
            percent = timer / maxTime;
            if (!fadeIn)
            {
                percent = startFaded ? 1 : 1 - percent;
            }

            // FadeIn starts timer 0.04 s above maxTime, which gives a percent above 1; clamping
            // holds full coverage for those first moments.
            if (percent > 1)
            {
                percent = 1;
            }

            Color c = fadeColor;
            float mult = useCurve == null ? percent : useCurve.Evaluate(percent);
            c.a *= mult;
            // Both images always take the same colour, whichever one was enabled.
            img.color = underUI.color = c;
            // Only a completed fade-in hides the images, releases the lock and forgets the stored
            // colour; a completed fade-out leaves the screen covered.
            if (timer <= 0 && fadeIn)
            {
                bool overUi = img.enabled;
                img.enabled = false;
                underUI.enabled = false;
                UnLockFade();
                clearStoredColor();
                if (autoFadeBack)
                {
                    autoFadeBack = false;
                    FadeOut(maxTime, overUi, useCurve);
                }
            }
        }
	}

    /// <summary>
    /// Ignored while locked. overUi chooses whether the image over the UI or underUI is enabled.
    /// </summary>
    public void FadeOut(float t = 1, bool overUi = true, AnimationCurve c = null, bool startFaded = false)
    {
        if (fadeLocked)
        {
            return;
        }
        Debug.Log("Fade Out: " + t);
        useCurve = c;
        fadeIn = false;
        this.startFaded = startFaded;
        maxTime = timer = t;
        if (overUi)
        {
            if (img == null)
            {
                img = GetComponent<Image>();
            }
            img.enabled = true;
        } else
        {
            underUI.enabled = true;
        }
    }

    void FadeOutBlack(float t = 1)
    {
        SetColor(Color.black);
        FadeOut(t);
    }

    /// <summary>
    /// A fade-in always starts fully faded from its first Update; startFaded also paints full
    /// coverage at once, so no frame shows the image as it was.
    /// </summary>
    public void FadeIn(float t = 1, bool overUi = true, AnimationCurve c = null, bool startFaded = false, bool autoFadeBack = false)
    {
        Debug.Log("Fade In: " + t + " Color: " + fadeColor);
        useCurve = c;
        this.autoFadeBack = autoFadeBack;
        // A zero or negative time becomes 0.1 s; otherwise maxTime would be 0 while the timer is
        // still positive, and Update would divide by zero.
        if (t <= 0)
        {
            t = 0.1f;
        }
        fadeIn = true;
        maxTime = t;
        timer = t + 0.04f;

        if (overUi)
        {
            if (img == null)
            {
                img = GetComponent<Image>();
            }
            img.enabled = true;
        }
        else
        {
            underUI.enabled = true;
        }
        if (startFaded)
        {
            img.color = underUI.color = fadeColor;
        }
    }

    public void LockFade()
    {
        fadeLocked = true;
    }

    public void UnLockFade()
    {
        fadeLocked = false;
    }

    public void SetColor(Color c, bool useAdditive = false)
    {
        if (fadeLocked)
        {
            Debug.Log("Fade Locked");
            return;
        }
        fadeColor = c;
        additive = useAdditive;
    }

    public bool IsFaderVisible()
    {
        if (img == null)
        {
            return false;
        }
        // Visible means enabled with nonzero alpha; a finished fade-in disables the image, so this
        // is false afterwards.
        return img.enabled && img.color.a > 0;
    }

    public bool IsFading()
    {
        return (timer > 0);
    }

    public bool IsFadingOut()
    {
        return (timer > 0 && !fadeIn);
    }

    public bool IsFadingIn()
    {
        return (timer > 0 && fadeIn);
    }

    public bool IsFaded()
    {
        // True whenever the image is enabled, including during a fade-in.
        return (img.enabled);
    }

    public bool IsFadeLocked()
    {
        return fadeLocked;
    }

    public void SetOverrideFade(bool fade)
    {
        Debug.Log("Fade override: " + fade);
        overrideFade = fade;
    }
}
