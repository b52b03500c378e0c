/*
 * Base class for menus that keeps fonts and context help in step with the dialogue language. Each
 * physics step, checkLanguage compares the current language with the last one seen. On a change it
 * swaps the font on both text areas and rebuilds the context help from the last string id used.
 * showUI3D ties Ui3D's visibility to this menu's enabled state.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMenu : UIObject {

	public ContextSensitiveMenu contextData;
    public bool showUI3D = false;
    public UISelectionCursor cursor;

    DialogueManager.Language currentLanguage;
    string lastContextIdUsed;

    protected override void Start(){
        base.Start();
        checkLanguage();
    }

    protected void checkLanguage()
    {
        DialogueManager.Language lang = DialogueManager.GetCurrentLanguage();
        if (lang != currentLanguage)
        {
            if (itemInfoTextArea)
            {
                itemInfoTextArea.font = DialogueManager.GetCurrentFont();
            }

            if (itemNameTextArea)
            {
                itemNameTextArea.font = DialogueManager.GetCurrentFont();
            }

            currentLanguage = lang;

            if (lastContextIdUsed != "")
            {
                populateContextData(lastContextIdUsed);
            }
        }
    }

    protected override void FixedUpdate()
    {
        // The language check runs before the base update and before the cursor update.
        checkLanguage();

        base.FixedUpdate();
        UpdateCursor();
    }

    protected virtual void UpdateCursor(){

    }

	protected virtual void OnEnable() {
		if(showUI3D){
			Ui3D.Show(true);
		}
	}

	protected virtual void OnDisable(){
		if(showUI3D){
			Ui3D.Show(false);
		}
	}

    protected virtual void populateContextData(string strId)
    {
        if (contextData)
        {
            // The id is stored before the lookup, so an id whose lookup failed is tried again on
            // the next language change.
            lastContextIdUsed = strId;
            string[] str = DialogueManager.GetLines(strId);
            if ((str == null) || (str.Length == 0))
            {
                Debug.Log("Error: " + strId);
                return;
            }
            string cat = "";
            for (int i = 0; i < str.Length; i++)
            {
                // Lines are joined with no separator.
                cat += str[i];
            }

            contextData.UpdateText(cat);
        }
    }

    public virtual void Close(string id, bool value){
        
    }
    
}
