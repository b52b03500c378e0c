using UnityEngine;

// The emotion icon over a character's head: SetState shows the icon of that state (e.g. "!" when
// an enemy notices the player) popping in, and hides it again after showTime seconds.
public class Emotes : MonoBehaviour
{
	public enum State
	{
		None,
		Attention
	}

	public GameObject attentionIcon;
	public float showTime = 1f;
	public float popTime = 0.15f;

	State state = State.None;
	float timer;
	Vector3 iconScale = Vector3.one;

	void Awake()
	{
		if (attentionIcon)
		{
			iconScale = attentionIcon.transform.localScale;
			attentionIcon.SetActive(false);
		}
	}

	public void SetState(State newState)
	{
		state = newState;
		timer = 0f;

		if (attentionIcon)
		{
			attentionIcon.SetActive(state == State.Attention);
			attentionIcon.transform.localScale = Vector3.zero;
		}
	}

	void Update()
	{
		if (state == State.None)
			return;

		timer += Time.deltaTime;

		if (attentionIcon)
			attentionIcon.transform.localScale = iconScale * Mathf.Clamp(timer / popTime, 0f, 1f);

		if (timer >= showTime)
			SetState(State.None);
	}
}
