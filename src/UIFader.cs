/*
 * Fades an overlay image using unscaled time, so the fade keeps running while the game is paused.
 * FadeOut enables the image and sets a timer. Each frame, Update turns the remaining time into a
 * percentage that scales fadeColor's alpha. IsFading and IsFadingOut report on that same timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFader : MonoBehaviour {

	float timer;
	float percent;
	float maxTime = 0f;
    public Color fadeColor;
    bool fadeIn = false;
    Image img;
    AnimationCurve useCurve;
    int firstFrame;

    public static UIFader instance;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    void Start () {
		img = GetComponent<Image>();
        if (timer > 0f) return;
        // The image starts disabled, so nothing shows before the first fade.
        img.color = fadeColor;
		img.enabled = false;
	}

	// Update is called once per frame
	void Update () {

		if (timer > 0f)
        {
            timer -= Time.unscaledDeltaTime;
			// For example, with t = 1, after 0.25 s the timer is 0.75 and percent is 0.75. For a
			// fade-out this is flipped to 0.25, so alpha rises as time runs out.
			percent = timer / maxTime;

			if (!fadeIn)
            {
                percent = 1f - percent;
            }

			if (percent > 1f){
                percent = 1f;
            }
            Color col = fadeColor;
            col.a *= percent;
			img.color = col;

            if ((timer <= 0f) && fadeIn){
                img.enabled = false;
            }
		}
	}

	public void FadeOut(float t= 1f, bool overUi = true, AnimationCurve c =null)
    {
        Debug.Log("Fade Out: " + t);
        useCurve = c;
		fadeIn = false;
		maxTime = t;
		timer = t;
		if(img == null){
			img = GetComponent<Image>();
		}
		img.enabled = true;
		// Applies the starting colour at once, so the first frame of the fade shows zero alpha.
		percent = timer / maxTime;
			
		if (!fadeIn)
        {
            percent = 1f - percent;
        }

		if (percent > 1f){
            percent = 1f;
        }

		Color col = fadeColor;
        col.a *= percent;
		img.color = col;
	}

    void FadeOutBlack(float t = 1f){
        SetColor(Color.black);
        FadeOut(t);
    }

    public void FadeIn( float t=1f)
    {
    }

    public void SetColor(Color c, bool a = false)
    {
        fadeColor = c;
    }

	public bool IsFading(){
        Debug.Log("IsFading: " + timer);
        return (timer > 0f);
	}

    public bool IsFadingOut()
    {
        return (timer > 0f) && !fadeIn;
    }
}
