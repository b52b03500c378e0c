/*
 * Makes a climbable ladder. Start spawns a UI button prompt anchored to buttonPos. Any
 * LadderClimber that touches the trigger gets the ladder, provided it is less than 4 units above
 * the base, not climbing off, and not already on it. For the player, a short counter refreshed in
 * OnTriggerStay and run down in FixedUpdate tells the climber it left and hides the prompt after
 * two steps without contact. The player's height on the ladder feeds a sound parameter. Generate
 * rebuilds the sections, colliders and top part for height.
 */
using UnityEngine;

public class Ladder : MonoBehaviour
{
    public GameObject ladderPiecePrefab;
    public int height;
    public GameObject[] sections;
    protected bool climbable = true;
    LadderTop topPart;
    string prompt = "prompt_climb";
    public string wwiseValue;
    [HideInInspector]
    public GameObject buttonPromptPrefab;
    ButtonPrompt button;
    public Transform buttonPos;
    /// <summary>
    /// Subclasses clear this to make the trigger callbacks ignore everything.
    /// </summary>
    protected bool unlocked = true;
    bool promptDone = false;
    /// <summary>
    /// Set to 2 while the player stays; FixedUpdate takes one off per step, so it reaches 0 after
    /// two steps with no OnTriggerStay.
    /// </summary>
    int insideCount = 0;
    LadderClimber lastLadderClimber;

    // Start is called before the first frame update
    protected virtual void Start()
    {
        // Needs buttonPromptPrefab and UI_Canvas.instance to exist when Start runs.
        var o = Instantiate(buttonPromptPrefab, transform.position, Quaternion.identity);
        o.transform.SetParent(UI_Canvas.instance.gameUiRoot);
        button = o.GetComponent<ButtonPrompt>();
        button.worldAnchor = buttonPos;
        populatePrompt();
        button.Init();
    }

    void populatePrompt()
    {
        // The trigger callbacks call this repeatedly; the flag makes the prompt text get set only
        // once.
        if (promptDone)
            return;
        button.SetPrompt(prompt);
        promptDone = true;
    }

    private void OnDestroy()
    {
        if (button != null)
        {
            button.SetVisible(false);
        }
    }

    private void OnDisable()
    {
        if (button)
        {
            button.SetVisible(false);
        }
        
    }
    private void OnEnable()
    {
        if (button)
        {
            button.SetVisible(false);
        }
    }

    public void StartedToClimb()
    {
        Debug.Log("START CLIMB");
        if (button)
        {
            button.SetVisible(false);
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        populatePrompt();
        if (!unlocked)
            return;

        LadderClimber comp = col.gameObject.GetComponent<LadderClimber>();
        // A climber that is already on this ladder is skipped, so SetLadder is not called again
        // every step.
        if (comp && !comp.IsClimbingOff() && inButtonRange(comp.gameObject.transform.position) && comp.GetCurrentLadder() != this)
        {
            Debug.Log("Trigger EnterLadder");
            comp.SetLadder(this);
            if(col.CompareTag("Player"))
            {
                button.SetVisible(true);
            }
        }
    }

    private void FixedUpdate()
    {
        
        //If there's a ladder climber starts a count so the prompt goes away if the player stops touching
        if(insideCount>0)
        {
            insideCount--;
            if(insideCount<=0 && lastLadderClimber)
            {
                lastLadderClimber.LeftLadderArea(this);
                button.SetVisible(false);
            }
        }
        
    }

    private void OnTriggerExit(Collider col)
    {
    }

    private void OnTriggerStay(Collider col)
    {
        if(!unlocked)
        {
            return;
        }
        if (col.CompareTag("Player"))
        {
            // Refreshes the leave countdown that FixedUpdate runs down.
            insideCount=2;

            // Inverted so 1 is the bottom and 0 the top; with height 10 and the player 2.5 above
            // the base, the ratio is 0.25 and the value sent is 0.75.
            float percent = 1.0f - Mathf.Clamp(getPercentHeight(col.transform.position), 0.0f, 1.0f);
            if (wwiseValue != "")
            {
                SoundEngine.SetFloat(wwiseValue, percent);
            }
        }
        populatePrompt();
        LadderClimber comp = col.gameObject.GetComponent<LadderClimber>();

        if(col.CompareTag("Player"))
        {
            // Remembered so FixedUpdate knows whom to tell when the player leaves.
            lastLadderClimber = comp;
        }

        if (comp && !comp.IsClimbingOff() && inButtonRange(comp.gameObject.transform.position) && comp.GetCurrentLadder() != this)
        {
            
            Debug.Log("Trigger EnterLadder");
            comp.SetLadder(this);
            if(col.CompareTag("Player"))
            {
                button.SetVisible(true);
            }
        }
    }

    bool inButtonRange(Vector3 p)
    {
        p -= this.transform.position;
        // Only the vertical offset counts, so any point below base + 4 passes, even far below.
        if (p.y < 4)
            return true;
        else
            return false;
    }

    
    //0 being the bottom of the ladder and 1 being the top
    float getPercentHeight(Vector3 p)
    {
        float h = transform.position.y;
        // Measures from the object's origin in units of height; the section pieces are spaced one
        // unit apart.
        return (p.y - h)/height;
    }

    public bool IsClimbable()
    {
        return climbable;
    }

    public bool IsPointInside(Vector3 p)
    {
        // Uses the first BoxCollider found; if none exists, every point counts as outside.
        var box = GetComponent<BoxCollider>();
        if (box == null)
            return false;
        return box.bounds.Contains(p);
    }

    public void Generate()
    {
        // Keeps sections[0], destroys the rest immediately, then builds height − 1 new pieces
        // stacked one unit apart; height 1 leaves only the first piece.
        var firstSection = sections[0];
        Debug.Log("Generate Ladder: "+height);
        for (int i =1; i< sections.Length; i++)
        {
            DestroyImmediate(sections[i]);
        }
        sections = new GameObject[height];
        sections[0] = firstSection;
        for (int i = 1; i < height; i++)
        {
            GameObject s = Instantiate(ladderPiecePrefab, transform.position + Vector3.up * i,transform.rotation);
            s.transform.SetParent(transform);
            sections[i] = s;
        }

        var colls = GetComponents<BoxCollider>();
        // The colliders are resized only when there are exactly two: the first becomes a 1.8-wide
        // trigger, the second a 1.2 × 0.3 solid body, both height tall.
        if (colls.Length == 2)
        {
            colls[0].isTrigger = true;
            colls[0].size = new Vector3(1.8f, height, 1.8f);
            colls[0].center = new Vector3(0, height * 0.5f, 0.8f);
            colls[1].isTrigger = false;
            colls[1].size = new Vector3(1.2f, height, 0.3f);
            colls[1].center = new Vector3(0, height * 0.5f, 0.15f);
        }

        topPart = GetComponentInChildren<LadderTop>();
        // Moves the top part to the top of the ladder so it sits at the new height.
        topPart.transform.localPosition = Vector3.up * height;

    }
}
