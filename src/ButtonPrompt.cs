/*
 * Shows a localized button prompt that follows a world anchor and pops in and out by scaling.
 * Update calls Init lazily, then rechecks the language, follows the anchor and advances the scale
 * tween. SetPrompt stores a dialogue key. check builds the text from DialogueManager lines and
 * ControllerIcons markup, then doResize widens the background to the text and resets the prompt to
 * hidden. SetVisible starts the appear or hide tween, camera rotation hides the prompt for a
 * while, and reTriggerTimer ignores toggles for 0.2 s after a hide.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using InControl;

public class ButtonPrompt : MonoBehaviour
{
	public Transform worldAnchor;
	public string buttonId = "Action";
	public string prompt;
	public AnimationCurve tweenCurve;
	public AnimationCurve tweenCurveX;
	public TMP_Text textPrompt;
	TMP_Text[] tmpTexts;

	Vector3 screenPos;

	Image buttonImage;

	Vector3 scale;
	public RectTransform bgTrans;
	RectTransform textTrans;

	float appearTime = 0.1f;
	Image[] imgs;

	GameObject contents;

	bool didInit = false;

	// Use this for initialization
	void Start()
	{
	}

	/// <summary>
	/// Runs its body only once and leaves the prompt hidden with zero width and height. It is also
	/// called from every Update.
	/// </summary>
	public void Init() {
		if(!didInit) {
			didInit = true;
			imgs = GetComponentsInChildren<Image>();
			buttonImage = GetComponent<Image>();
			tmpTexts = GetComponentsInChildren<TMP_Text>();
			contents = transform.GetChild(0).gameObject;
			SetVisible(false);
			scale = Vector3.zero;
			scale.z = 1;
			transform.localScale = scale;
			transform.localRotation = Quaternion.identity;
			showVisuals(false);
		}
	}

	DialogueManager.Language currentLanguage;

	InputDeviceStyle deviceType;

	string[] dialogueLines;

	bool done = false;

	bool tempHide = false;

	float reTriggerTimer = 0;

	void check() {
		// With no text component, an empty key or no DialogueManager, the text is left as it is
		// and done stays false, but the box is still resized when a text component exists.
		if(textPrompt == null || prompt == "" || DialogueManager.instance == null) {
        } else {
			currentLanguage = DialogueManager.GetCurrentLanguage();
			textPrompt.font = DialogueManager.GetCurrentFont();
			deviceType = Buttons.GetDeviceType();
			textPrompt.text = "";
			// The lines are joined with no separator, then run through UpdateText, which renders
			// icon markup using ControllerIcons' sprite asset.
			dialogueLines = DialogueManager.GetLines(prompt);
			if(dialogueLines != null) {
				for(int i = 0; i < dialogueLines.Length; i++) {
					textPrompt.text += dialogueLines[i];
				}
				UpdateText(textPrompt.text);
			}
			done = true;
        }
		doResize();
    }

	public void UpdateText(string str) {
		if(textPrompt) {
			textPrompt.spriteAsset = ControllerIcons.GetSpriteAsset();
			textPrompt.isRightToLeftText = false;
			textPrompt.text = ControllerIcons.ParseString(str);
        }
	}



	void checkLanguageChanged() {
		if(DialogueManager.instance != null && currentLanguage != DialogueManager.GetCurrentLanguage()) {
			check();
		}
	}

	void updateBoxSize() {
		textTrans = textPrompt.GetComponent<RectTransform>();
		textPrompt.ForceMeshUpdate();
		setSize(textPrompt.mesh.bounds.size.x * 3.5f);
	}

	// Update is called once per frame
	void Update() {
		Init();
		checkLanguageChanged();

		// While the camera rotates, tempHide collapses the prompt. When rotation stops, a prompt
		// still meant to be visible plays its appear tween again.
		if(CameraRotationControl.instance) {
			if(CameraRotationControl.instance.IsRotating()) {
				if(!tempHide) {
					tempHide = true;
				}
			} else if(tempHide) {
				tempHide = false;
                if(isVisible) {
					startAppear();
				}
			}
		}

		// After SetPrompt, doResize runs every frame for 0.1 s. Each run also hides the prompt, so
		// callers can poll IsResizing before showing it.
		if(resize > 0) {
			resize -= Time.deltaTime;
			doResize();
		}

		if(worldAnchor) {
			screenPos = worldAnchor.position;
		}
		// If worldAnchor is missing, the prompt stays at the last anchor position it copied.
		transform.position = screenPos;
		updateVisible();
		if(reTriggerTimer > 0) reTriggerTimer -= Time.deltaTime;
	}

	public void SetPrompt(string p) {
		prompt = p;
		if(textPrompt) {
			textPrompt.font = DialogueManager.GetCurrentFont();
		}
		resize = 0.1f;
		check();
	}

	float resize = 0;


	private bool isVisible = false;

	public bool IsResizing() {
		return resize > 0;
	}

	void doResize() {
		if(textPrompt != null) {
			textTrans = textPrompt.GetComponent<RectTransform>();
			textPrompt.ForceMeshUpdate(true);
			// Gives the width of the rendered text, which sets the background width.
			Vector2 linesSize = textPrompt.GetRenderedValues();
			setSize(linesSize.x);
		}
		SetVisible(false);
		scale = Vector3.zero;
		scale.z = 1;
		transform.localScale = scale;
		transform.localRotation = Quaternion.identity;
}

	Vector3 delta;

	void setSize(float size) {
		delta = bgTrans.sizeDelta;
		// Example: a text width of 150 gives 150 / 0.3 + 100 = 600.
		delta.x = size / 0.3f + 100;
		bgTrans.sizeDelta = delta;
	}

	public void SetVisible(bool vis) {
		// Acts only on an actual change. A call made within 0.2 s after a hide is dropped, not
		// queued, and the sound plays for both showing and hiding.
		if(vis != isVisible && reTriggerTimer <= 0) {
			SoundEngine.Event("PromptAppear", gameObject);
			isVisible = vis;
			if(isVisible) {
				startAppear();
			} else {
				startHide();
			}
		}
	}

	float visibleTween = 0;

	void updateVisible() {
		if(visibleTween < 1.0f) {
			// The tween runs from 0 to 1 over appearTime, 0.1 s.
			visibleTween += Time.deltaTime / appearTime;
		}
		if(isVisible && !tempHide) {
			scale.x = tweenCurveX.Evaluate(visibleTween);
			scale.y = tweenCurve.Evaluate(visibleTween);
			scale.z = 1;
		} else {
			if(visibleTween >= 1.0f) {
				showVisuals(false);
			}
			// Hiding scales linearly, for example to 0.5 at 0.05 s. If tempHide hits after the
			// appear tween has finished, the tween is already 1, so the scale drops to 0 at once.
			scale.x = scale.y = (1.0f - visibleTween);
		}
		transform.localScale = scale;
	}

	void startAppear() {
		if(!tempHide) {
			visibleTween = 0;
			showVisuals(true);
		}
	}

	void startHide() {
		visibleTween = 0;
		reTriggerTimer = 0.2f;
	}

	/// <summary>
	/// Skips the hide tween with no sound, so the next updateVisible sets the scale to zero and
	/// turns the visuals off.
	/// </summary>
	public void ForceHide() {
		visibleTween = 1.0f;
		scale = Vector3.zero;
		isVisible = false;
		reTriggerTimer = 0.2f;
	}

	void showVisuals(bool value) {
		if(contents) {
			contents.SetActive(value);
		}
		// imgs is null until Init has run, so before then only contents is toggled.
		if(imgs != null) {
			for(int i = 0; i < imgs.Length; i++) {
				imgs[i].enabled = value;
			}
			for(int i = 0; i < tmpTexts.Length; i++) {
				tmpTexts[i].enabled = value;
			}
		}
	}


}
