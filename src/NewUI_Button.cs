/*
 * Empty virtual highlight, dehighlight and select hooks for subclasses to override.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class NewUI_Button : NewUI_Object
{
	public virtual void OnHighlight(){ }
	public virtual void OnDeHighlight(){ }
	public virtual void OnSelected(){ }
}
