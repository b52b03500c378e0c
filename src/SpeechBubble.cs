/*
 * Keeps a screen-space bubble over its npc every frame and lays out the bubble and tail on the
 * side set by anchorRight. It destroys itself when the npc is gone, or after FlagForDelete once
 * its x scale reaches zero.
 */
using UnityEngine;

public class SpeechBubble : MonoBehaviour
{
	public Transform npc;
	public RectTransform bubble;
	public RectTransform tail;
	private bool currentAnchor;
	public bool anchorRight = true;
	private Vector3 anchorPoint;
	private bool deleteSelf;

	void Start()
	{
		checkAnchor(true);
	}

	void LateUpdate()
	{
		if (npc == null)
		{
			Destroy(gameObject);
		}
		else
		{
			Camera c = PlayerGlobal.GetCamera();
			anchorPoint = c.WorldToScreenPoint(npc.position);

			transform.position = anchorPoint;
			checkAnchor();
		}
		if (deleteSelf)
		{
			if (transform.localScale.x <= 0f)
			{
				Destroy(gameObject);
			}
		}
	}

	void checkAnchor(bool over = false)
	{
		// Layout is redone only when anchorRight changes, or when forced from Start.
		if (currentAnchor != anchorRight || over)
		{
			currentAnchor = anchorRight;
			if (anchorRight)
			{
				bubble.pivot = new Vector2(1, 0);
				// Bottom-right pivot shifted by 20% of the width: a 200-wide bubble sits at x = 40
				// and extends mostly left of the anchor.
				bubble.transform.localPosition = new Vector3(bubble.rect.width * 0.2f, bubble.transform.localPosition.y, 0f);
				tail.localScale = new Vector3(1, 1f, 1f);
				tail.pivot = new Vector2(1f, 0f);
				tail.localPosition = new Vector2(0, 10f);
			}
			else
			{
				bubble.pivot = new Vector2(0, 0);
				bubble.transform.localPosition = new Vector3(-bubble.rect.width *0.2f, bubble.transform.localPosition.y, 0f);
				// A negative x scale mirrors the tail for the left side.
				tail.localScale = new Vector3(-1, 1f, 1f);
				tail.pivot = new Vector2(0f, 0f);
				tail.localPosition = new Vector2(30f, 10f);
			}
		}
	}

	public void SetSize(Vector2 size)
	{
		bubble.sizeDelta = size;
	}

	public void FlagForDelete()
	{
		deleteSelf = true;
	}
}
