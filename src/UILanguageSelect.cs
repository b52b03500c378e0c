/*
 * Cycles through a configured list of languages with left and right input, applying each choice at
 * once through DialogueManager and saving the config. It remembers the current language, so a
 * change made elsewhere is noticed in Update. The matching index is then selected again without
 * reapplying it.
 */
using UnityEngine;

public class UILanguageSelect : UIOption
{
    public DialogueManager.Language[] languages;
    public string[] languageNames;
    DialogueManager.Language currLang;
    int index;
    int prevIndex;
    bool didLoad;

    protected override void Start()
    {
        base.Start();
        loadLanguage();
    }

    protected override void Update()
    {
        base.Update();
        if (DialogueManager.GetCurrentLanguage() != currLang) {
            didLoad = false;
            loadLanguage(false);
        }
    }
    /// <summary>
    /// Finds the index of the current language. If that language is not in languages, index keeps
    /// its previous value. didLoad stops repeat lookups until Update clears it. Only Start passes
    /// canStoreLang as true, which reapplies the language through updateText.
    /// </summary>
    void loadLanguage(bool canStoreLang = true) {
        if (!didLoad)
        {
            currLang = DialogueManager.GetCurrentLanguage();
            Debug.Log("MFLang load language: " + currLang);
            for (int i = 0; i < languages.Length; i++)
            {
                if (languages[i] == currLang)
                {
                    index = i;
                    break;
                }
            }
            didLoad = true;

            if (canStoreLang) {
                checkLanguage();
            }
        }
    }
    void checkLanguage() {
        updateText();
    }
    void OnEnable()
    {
        loadLanguage(false);
    }

    protected override void onRightEvent()
    {
        // Wraps around: with three languages, index 2 goes to 0.
        index++;
        if (index >= languages.Length)
        {
            index = 0; //Just a cap
        }
        updateText();
        GameConfig.Save();
        SoundEngine.Event("MenuNavigation", gameObject);
    }
    protected override void onLeftEvent()
    {
        index--;
        if (index < 0)
        {
            index = languages.Length - 1; //Just cap it
        }
        updateText();
        GameConfig.Save();
        SoundEngine.Event("MenuNavigation", gameObject);
    }
    void updateText()
    {
        Debug.Log("MFLANG Show lang i: " + index);
        DialogueManager.SetLanguage(languages[index], true);
        // Reads the language back after setting it, so Update sees no mismatch and does not
        // reload.
        currLang = DialogueManager.GetCurrentLanguage();
    }
    public override void Action()
    {
    }
}
