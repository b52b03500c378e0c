/*
 * On Start, writes "v" plus the application version into a TMP_Text on the same object, if
 * present.
 */
using UnityEngine;
using TMPro;


public class BuildTracker : MonoBehaviour
{
	TMP_Text text;
    // Start is called before the first frame update
    void Start()
    {
        text = GetComponent<TMP_Text>();
		if (text){ text.text = "v"+Application.version; }
    }
}
