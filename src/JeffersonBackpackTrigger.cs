/*
 * Fires once when the player enters this trigger while wearing the backpack. It invokes
 * eventToCall, then asks the backpack to say jeffText if it is set.
 */
using UnityEngine;

public class JeffersonBackpackTrigger : MonoBehaviour
{
	public string jeffText = "";
	private bool didTrigger;

	public UnityEngine.Events.UnityEvent eventToCall;

	private void OnTriggerEnter(Collider c)
	{
		if (!didTrigger && c.CompareTag("Player") && JeffersonBackpack.backpackOn)
		{
			trigger();
		}
	}

	void trigger()
	{
		Debug.Log("JEFF EVENT: " + name);
		didTrigger = true;
		if (eventToCall != null)
		{
			eventToCall.Invoke();
		}
		if (jeffText != "")
		{
			ShowJeffersonText(jeffText);
		}
	}

	public void ShowJeffersonText(string text)
	{
		if (JeffersonBackpack.instance)
		{
			// ShowText may hold the line until the cooldown and the current speech end.
			JeffersonBackpack.instance.ShowText(text);
		}
	}

}
