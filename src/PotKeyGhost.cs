/*
 * On spawn, sets the screen fade color and fades in over 0.2 seconds.
 */
using UnityEngine;

public class PotKeyGhost : MonoBehaviour
{
    public Color flashColor;

	void Start ()
	{
        ScreenFade.instance.SetColor(flashColor, false);
        ScreenFade.instance.FadeIn(.2f, true, null);
	}
	
    
}
