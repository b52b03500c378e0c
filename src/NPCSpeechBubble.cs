/*
 * Shows a speech bubble that scales open along an animation curve and then reveals its text one
 * letter or one word at a time. ShowText parses bracket tags into TextMesh Pro text plus
 * per-character lists of reveal speed, shake and wobble. The result waits in a buffer until the
 * bubble is fully open. It is then pushed to the text component, every glyph is made transparent,
 * and the vertex positions are snapshotted. From then on, each frame reveals characters through
 * vertex alpha and offsets the shaking and wobbling ones from that snapshot. Open and Close only
 * flip the state that Update animates toward.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NPCSpeechBubble : MonoBehaviour
{
    public float timeToOpen = 0.2f;
    public float lettersPerSecond = 5f;
    public AnimationCurve openCurve;

    Vector3 scaleVector;

    float scale;

    float tween;

    int charId;
    float textTimer;

    [HideInInspector]
    public TMP_Text text;

    public TMP_Text nameText;

    TMP_TextInfo textInfo;
    string bufferText;

    NPCAnimator animator;
    SoundEventList sounds;
    NPCCameraControl cameraControl;

    public bool fullWords;
    public bool mute;
    Canvas parentCanvas;
    GameObject subObj;

    protected bool open;

    protected int integerInjectionValue;

    bool didPlayFirstSound;

    void Awake()
    {
        // scale is still 0 here, so the bubble begins collapsed, with its first child and parent
        // Canvas hidden. A parent holding a Canvas and at least one child are required.
        scaleVector = Vector3.one * scale;
        transform.localScale = scaleVector;
        parentCanvas = transform.parent.GetComponent<Canvas>();
        subObj = transform.GetChild(0).gameObject;
        subObj.SetActive(false);
        parentCanvas.enabled = false;
    }

    protected virtual void Start()
    {
        animator = GetComponent<NPCAnimator>();
        sounds = GetComponent<SoundEventList>();
        text.isRightToLeftText = false;
        cameraControl = GetComponent<NPCCameraControl>();

        scaleVector = Vector3.one * scale;
        transform.localScale = scaleVector;

        textInfo = text.textInfo;

        text.text = "";
    }

    public void Open(bool forceReset = true)
    {
        subObj.SetActive(true);
        parentCanvas.enabled = true;
        open = true;
        // forceReset restarts the grow animation from zero; false keeps the current scale and
        // Update continues from there.
        if (forceReset)
        {
            scale = 0f;
            tween = 0f;
        }

        if (AreaName.lastShown != null)
            AreaName.lastShown.ForceStop(0.5f);
    }

    /// <summary>
    /// Only starts closing: Update shrinks the bubble over timeToOpen, and setScale hides the
    /// canvas once the curve gives zero or less.
    /// </summary>
    public void Close(){
        open = false;
        text.text = "";
        if (cameraControl)
            cameraControl.Reset();
        PlayerGlobal.instance.InvokeRollCooldown();
    }

    public void ForceClose()
    {
        Close();
        // tween is zeroed and applied at once, so the bubble collapses this frame instead of
        // shrinking.
        tween = 0f;
        setScale(openCurve.Evaluate(tween));
    }

    /// <summary>
    /// Parsing happens here, so [anim], [sound] and [camera] tags fire their actions immediately
    /// and all together, not when the reveal reaches them. Controller icon markup is resolved after
    /// the bracket tags.
    /// </summary>
    public void ShowText(string str){
        textTimer = 0f;
        charId = 0;

        TMP_FontAsset f = DialogueManager.GetCurrentFont();
        if (f != null)
        {
            if (text != null)
                text.font = f;

            if (nameText != null)
            {
                nameText.font = f;
                nameText.alignment = TextAlignmentOptions.Right;
            }
        }

        if (ControllerIcons.instance != null)
        {
            text.spriteAsset = ControllerIcons.GetSpriteAsset();
            bufferText = ControllerIcons.ParseString(parseText(str));
        }
        else
        {
            bufferText = parseText(str);
        }
    }

    protected void forceText(string str)
    {
        text.text = str;
        // Fills textInfo for the new string before alphas are zeroed, so character indices refer
        // to this text.
        text.ForceMeshUpdate();

        for (int i = 0; i < textInfo.characterCount; i++)
        {
            setCharAlpha(i, 0f);
        }

        // Keeps an untouched copy of the positions, so shake and wobble add their offsets to a
        // fixed base each frame instead of drifting.
        charVerts = textInfo.meshInfo[0].vertices;

        startCharVerts = new Vector3[charVerts.Length];
        for (int i = 0; i < charVerts.Length; i++)
        {
            startCharVerts[i] = charVerts[i];
        }
    }

    public void SetIntegerInjectionValue(int value)
    {
        integerInjectionValue = value;
    }

    void playFirstSound()
    {

        if (!didPlayFirstSound)
        {

            didPlayFirstSound = true;
            if (sounds)
                sounds.PlayFirstSound();

        }
    }

    protected void updateShowText()
    {
        playFirstSound();

        updateCharShake();
        updateCharSine();

        // Flushed only here, once the bubble is fully open, and then cleared, so forceText runs
        // once per ShowText.
        if (bufferText != "")
        {
            forceText(bufferText);
            bufferText = "";
        }

        float letSpeed = lettersPerSecond;
        // Speeds come from parseText; overrideLocalSpeed or fullWords use lettersPerSecond
        // throughout.
        if(!overrideLocalSpeed && charId < charSpeedList.Count)
            letSpeed = charSpeedList[charId];
		if (fullWords){
			letSpeed = lettersPerSecond;
		}

        textTimer += Time.deltaTime * letSpeed;
        // At most one step per frame, and leftover time is dropped: at speed 60 and 60 fps one
        // letter appears each frame.
        if (textTimer >= 1f)
        {
            textTimer = 0f;

            if (fullWords){
				addWord();
			}
			else{
            	addLetter();
			}
        }
    }

    void addLetter()
    {
        if (charId < text.text.Length)
        {
            if(charId == 0)
            {
                tagChars = false;
            }
            // Everything up to charId is set visible, so letters jumped over by addWord appear
            // too.
            for (int i = 0; i < text.text.Length; i++)
            {
                setCharAlpha(i, i <= charId ? 1f : 0f);
            }
            if (!mute && charId < text.text.Length)
            {
                // Characters from '<' to '>' belong to TMP tags and make no sound, and spaces are
                // silent. In fullWords mode the letter sound is replaced by the word sound.
                if (text.text[charId] == '<')
                    tagChars = true;
                if (!tagChars && text.text[charId] != ' ' && !fullWords)
                {
                    SoundEngine.Event("DialogueLetterAppear", gameObject);
                }

                if (text.text[charId] == '>')
                    tagChars = false;

            }
            charId++;
        }
    }

    void addWord()
    {
        // IndexOf returns -1 when no space remains, so the last word is revealed one letter per
        // step.
        int wordIndex = text.text.IndexOf(" ", charId);
        if (charId < wordIndex)
            charId = wordIndex;

        addLetter();

        if (charId < text.text.Length)
        {
            SoundEngine.Event("DialogueWordAppear", gameObject);
        }
    }

    public void SkipTextAhead(){
        for (int i = 0; i < textInfo.characterCount; i++)
        {
            setCharAlpha(i, 1f);
        }

        charId = text.text.Length;
    }

    public bool IsFinished(){
        return charId >= text.text.Length;
    }

    protected virtual void Update()
    {
        if (open)
        {
            // tween rises from 0 to 1 over timeToOpen seconds; the text reveal starts only once it
            // reaches 1.
            if (tween < 1f)
                tween += Time.deltaTime/timeToOpen;
            
            setScale(openCurve.Evaluate(tween));

            if (tween >= 1f)
            {
                updateShowText();
            }
        }
        else
        {
            if (tween > 0f)
            {
                tween -= Time.deltaTime / timeToOpen;
                setScale(openCurve.Evaluate(tween));
            }
        }
    }

    public bool FullyOpen()
    {
        return open && tween >= 1f;
    }

    void setScale(float s)
    {
        // Canvas and child are toggled only when visibility changes: zero or less hides the
        // bubble, and any positive scale shows it.
        if (s > 0)
        {
            if (!parentCanvas.enabled)
            {
                subObj.SetActive(true);
                parentCanvas.enabled = true;
            }
        }
        else
        {
            if (parentCanvas.enabled)
            {
                subObj.SetActive(false);
                parentCanvas.enabled = false;
            }
        }

        scaleVector.x = scaleVector.y = scaleVector.z = s;
        transform.localScale = scaleVector;
    }

    void setCharAlpha(int i, float a)
    {
        // Invisible characters such as spaces have no quad and are skipped. Each visible character
        // owns four vertices starting at vertexIndex; alpha 1 becomes 255.
        if (i < textInfo.characterInfo.Length && textInfo.characterInfo[i].isVisible)
        {
            int meshIndex = textInfo.characterInfo[i].materialReferenceIndex;
            newVertexColors = textInfo.meshInfo[meshIndex].colors32;
            int vertexIndex = textInfo.characterInfo[i].vertexIndex;
            

            byte newVal = (byte)Mathf.Clamp((255f * a), 0f, 255f);

            newVertexColors[vertexIndex + 0].a = newVal;
            newVertexColors[vertexIndex + 1].a = newVal;
            newVertexColors[vertexIndex + 2].a = newVal;
            newVertexColors[vertexIndex + 3].a = newVal;

            text.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
        }
    }

	bool tagChars;


    List<int> charWobbleList = new List<int>();
    List<int> charShakeList = new List<int>();
    List<float> charSpeedList = new List<float>();
    public bool overrideLocalSpeed;

    Color32[] newVertexColors;

    private Vector3[] charVerts;
    private Vector3[] startCharVerts;
    Vector3 offset;
    void updateCharShake()
    {
        for(int k = 0; k < charShakeList.Count; k++)
        {
            int i = charShakeList[k];
            
            if (i < textInfo.characterInfo.Length && textInfo.characterInfo[i].isVisible)
            {

                int meshIndex = textInfo.characterInfo[i].materialReferenceIndex;
                charVerts = textInfo.meshInfo[meshIndex].vertices;
                
                int vertexIndex = textInfo.characterInfo[i].vertexIndex;
                // A fresh random offset every frame, with x within ±0.8 (0.1 × 0.4 × 20) and y
                // within ±2 (0.1 × 20).
                offset.x = Random.Range(-0.1f, 0.1f) * 0.4f * textEffectScale;
                offset.y = Random.Range(-0.1f, 0.1f) * textEffectScale;
                charVerts[vertexIndex + 0] = startCharVerts[vertexIndex + 0] + offset;
                charVerts[vertexIndex + 1] = startCharVerts[vertexIndex + 1] + offset;
                charVerts[vertexIndex + 2] = startCharVerts[vertexIndex + 2] + offset;
                charVerts[vertexIndex + 3] = startCharVerts[vertexIndex + 3] + offset;
                text.UpdateVertexData(TMP_VertexDataUpdateFlags.Vertices);
            }
        }
    }

    private const float sinePerChar = 1;
    private const float sineDist = 0.15f;
    private const float textEffectScale = 20f;
    float sineSpeed = 5;
    float sineTime;

    /// <summary>
    /// As letters per second, these give 0.15, 0.3 and 0.6 seconds for the one character following
    /// the tag.
    /// </summary>
    private const float val_beat = 6.6666665f;
    private const float val_pause = 3.3333333f;
    private const float val_longpause = 1.6666666f;

    void updateCharSine()
    {
        sineTime += Time.deltaTime * sineSpeed;
        for (int k = 0; k < charWobbleList.Count; k++)
        {
            int i = charWobbleList[k];
            
            if (i < textInfo.characterInfo.Length && textInfo.characterInfo[i].isVisible)
            {

                int meshIndex = textInfo.characterInfo[i].materialReferenceIndex;
                charVerts = textInfo.meshInfo[meshIndex].vertices;
                int vertexIndex = textInfo.characterInfo[i].vertexIndex;
                offset.x = 0;
                // Vertical only, with amplitude 0.15 × 20 = 3. Each character index shifts the
                // phase by one radian, and sineTime advances 5 radians per second.
                offset.y = Mathf.Sin(sineTime + sinePerChar * i) * sineDist * textEffectScale;
                charVerts[vertexIndex + 0] = startCharVerts[vertexIndex + 0] + offset;
                charVerts[vertexIndex + 1] = startCharVerts[vertexIndex + 1] + offset;
                charVerts[vertexIndex + 2] = startCharVerts[vertexIndex + 2] + offset;
                charVerts[vertexIndex + 3] = startCharVerts[vertexIndex + 3] + offset;
                text.UpdateVertexData(TMP_VertexDataUpdateFlags.Vertices);
            }
        }

    }

    void clearSpecial()
    {
        charWobbleList.Clear();
        charShakeList.Clear();
        charSpeedList.Clear();
    }

    string parseText(string str)
    {
        clearSpecial();

		string newString = "";
		bool inTag = false;
		bool endTag = false;
		string tag = "";
		int tickCounter = 0;

        bool isInTagAlready = false;

		// 60 letters per second until a [speed] tag changes it.
		float letterSpeed = 60f;
		float tempLetterHold = 0;

        // Counted indices of characters seen while a tag name is pending; they are handed to
        // parseSpecial when a closing tag arrives.
        List<int> tempSpecialList = new List<int>();

		for(int i = 0; i < str.Length; i++)
		{
			if(str[i] == '[')
			{
				inTag = true;
			}
			else if(str[i] == ']')
			{
				inTag = false;
				// Any bracket containing '/' closes a pending tag, and its letters are appended to
				// the pending name. parseSpecial matches the whole name, so "[shake]text[/]" marks
				// "text" as shaking.
				if(endTag)
				{
					endTag = false;
					parseSpecial(tag, ref tempSpecialList);
                    string specialLog = "";
                    for(int k = 0; k < tempSpecialList.Count; k++)
                    {
                        specialLog += tempSpecialList[k];
                    }
                    Debug.Log("Parsed special: " + specialLog);
					tag = "";
                    tempSpecialList.Clear();
				}
				else if(tag.Contains("speed"))
				{
					// Splitting on non-digits keeps only digit runs, and the last one wins, so
					// "[speed 20]" sets 20 letters per second.
					string[] numstr = System.Text.RegularExpressions.Regex.Split(tag, @"\D+");
					for(int k = 0; k < numstr.Length; k++)
					{
						if(!string.IsNullOrEmpty(numstr[k]))
							letterSpeed = float.Parse(numstr[k]);
					}
					tag = "";
				}
				else if (tag == "beat")
				{
					// Slows only the next counted character; tempLetterHold then restores the
					// previous speed.
					tempLetterHold = letterSpeed;
					letterSpeed = val_beat;
					tag = "";
				}
				else if (tag == "pause")
				{
					tempLetterHold = letterSpeed;
					letterSpeed = val_pause;
					tag = "";
				}
				else if (tag == "longpause")
				{
					tempLetterHold = letterSpeed;
					letterSpeed = val_longpause;
					tag = "";
				}
				else if(tag == "anim")
				{
					if(animator)
						animator.NextAnimation();
					tag = "";
				}
				else if(tag == "sound")
				{
					if(sounds)
						sounds.PlayNextEvent();
					tag = "";
				}
				else if(tag == "camera")
				{
					if(cameraControl)
						cameraControl.NextCamera();
					tag = "";
				}
				else if(tag == "number")
				{
					// SetIntegerInjectionValue must be called before ShowText for the value to
					// appear.
					newString += integerInjectionValue.ToString();
					tag = "";
				}
			}
			else if(str[i] == '/' && inTag)
			{
				endTag = true;
			}
			else if(inTag)
			{
				tag += char.ToLower(str[i]);
			}
			else
			{
                // TMP rich-text tags pass through unchanged but neither advance tickCounter nor
                // get a speed entry, matching TMP's character count, which excludes them.
                if (str[i] == '<')
                    isInTagAlready = true;

				newString += str[i];
                // A non-empty tag here means an unrecognised opener such as [shake] is pending, so
                // this character's counted index is recorded for it.
                if(tag != "")
                    tempSpecialList.Add(tickCounter);

                if (!isInTagAlready)
                {
                    tickCounter++;

                    charSpeedList.Add(letterSpeed);
                    if (tempLetterHold > 0)
                    {
                        letterSpeed = tempLetterHold;

                        tempLetterHold = 0;
                    }
                }

                if (str[i] == '>')
                    isInTagAlready = false;
			}

		}

        string csList = "";
        for(int i = 0; i < charSpeedList.Count; i++)
            csList += charSpeedList[i] + " ";
		return newString;
    }
    void parseSpecial(string str, ref List<int> iList)
    {
        if (str == "shake")
        {
            charShakeList.AddRange(iList);

        }
        else if (str == "wobble")
        {
            Debug.Log("ADD WOBBLE CHAR");
            charWobbleList.AddRange(iList);
        }
    }

    /// <summary>
    /// Ignores open, so it stays true right after Close until Update starts shrinking; FullyOpen
    /// also requires open.
    /// </summary>
    public bool IsFullyOpen()
    {
        return (tween >= 1f);
    }

}
