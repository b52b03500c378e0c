/*
 * Letterboxes the view when the screen is wider than 2:1, by turning on the AspectRatioFitters and
 * the border object. isLimiting makes the change happen only when the threshold is crossed. For
 * example, 2560×1080 (2.37) enables the borders and 1920×1080 (1.78) disables them.
 */
using UnityEngine;
using UnityEngine.UI;

public class BorderControl : MonoBehaviour
{
    public bool limitAspect;
    public GameObject borders;
    public AspectRatioFitter[] aspectFitter;

    bool isLimiting;

    void Update()
    {
        if(limitAspect)
        {
            if(getAspect() > 2f)
            {
                if(!isLimiting)
                {
                    isLimiting = true;
                    for(int i=0;i<aspectFitter.Length;i++)
                    {
                        aspectFitter[i].enabled = true;
                    }
                    borders.SetActive(true);
                }
            }else{
                if(isLimiting)
                {
                    isLimiting = false;
                    for(int i=0;i<aspectFitter.Length;i++)
                    {
                        aspectFitter[i].enabled = false;
                    }
                    borders.SetActive(false);
                }
            }
        }
    }

    float getAspect()
    {
        return (float)Screen.width / (float)Screen.height;
    }
}
