/*
 * Publishes the game canvas and the root that spawned UI is parented to, and toggles the canvas
 * between the UI and Ignore Raycast layers.
 */
using UnityEngine;

public class UI_Canvas : MonoBehaviour
{
    public static UI_Canvas instance;
    public Transform gameUiRoot;
    /// <summary>
    /// The normal and debug toggles keep separate flags but write the same layer, so whichever
    /// toggle ran last decides the layer.
    /// </summary>
    private bool show = true;
    public static bool debugHide = false;
    private static bool hiding = false;

    private void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void ToggleShowUI()
    {
        show = !show;
        if (show)
        {
            gameObject.layer = LayerMask.NameToLayer("UI");
        } else
        {
            gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        }
    }

    public void ToggleShowUIDebug()
    {
        debugHide = !debugHide;
        if (!debugHide)
        {
            gameObject.layer = LayerMask.NameToLayer("UI");
        }
        else
        {
            gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        }
    }

    public static bool IsUIHiddenDebug()
    {
        return debugHide;
    }


}
