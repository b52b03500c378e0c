using UnityEngine;
using TMPro;

public class Tooltip : MonoBehaviour
{
	public TextMeshProUGUI textLine1, textLine2;

	// Start is called before the first frame update
	void Start()
	{
		
	}

	public void SetLine1(string str)
	{
		textLine1.text = str;
	}

	public void SetLine2(string str)
	{
		textLine2.text = str;
	}
}
