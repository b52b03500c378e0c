/*
 * The emotion icon over a character's head: SetState shows the icon of that state (e.g. "!" when
 * an enemy notices the player) and hides it again after showTime seconds.
 */
using UnityEngine;

public class Emotes : MonoBehaviour
{
    public enum State
    {
        None,
        Attention
    }

    public GameObject attentionIcon;
    public float showTime = 1f;

    State state = State.None;
    float timer;

    void Awake()
    {
        if (attentionIcon)
            attentionIcon.SetActive(false);
    }

    public void SetState(State newState)
    {
        state = newState;
        timer = 0f;

        if (attentionIcon)
            attentionIcon.SetActive(state == State.Attention);
    }

    void Update()
    {
        if (state == State.None)
            return;

        timer += Time.deltaTime;
        if (timer >= showTime)
            SetState(State.None);
    }
}
