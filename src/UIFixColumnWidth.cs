/*
 * Every late update, even in the editor, sets each column's width to its fraction of
 * thisTransform's width (for example, 0.25 of 400 gives 100) and sets its sizeDelta y to 0.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIFixColumnWidth : MonoBehaviour
{
	public float[] columnWidthPercent;
	public RectTransform[] columns;
	public RectTransform thisTransform;
	void LateUpdate()
    {
		if (columnWidthPercent != null && columns != null)
		{
			Vector2 v = Vector2.zero;
			for (int i = 0; i < columns.Length; i++)
			{
				if (i < columnWidthPercent.Length)
				{
					v.x = thisTransform.rect.width * columnWidthPercent[i];
					columns[i].sizeDelta = v;
				}
			}
		}
	}
}
