/*
 * A prompt that counts down and, when time runs out, closes through its master with a false
 * answer.
 */
using UnityEngine;

public class UIPromptTimed : UIPrompt
{
    float timer;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Because the display truncates, starting at 10.9 shows 10 first. The timer only runs
        // while the prompt has control.
        timer = 10.9f;
    }

    protected override void Update()
    {
        base.Update();

        if (itemInfoTextArea)
        {
            itemInfoTextArea.text = ((int)timer).ToString();
        }

        if (HasControl())
        {
            timer -= Time.unscaledDeltaTime;
            if (timer <= 0)
            {
                Revert();
            }
        }
    }

    public void Revert()
    {
        master.Close(id, false);
    }

    protected override void wake()
    {
        isPromptAwake = true;
        onRightEvent();
        // The prompt wakes with yes set to false, after the right-input handling has run.
        yes = false;
    }
}
