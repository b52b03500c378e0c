/*
 * Renders a camera into a screen-sized RenderTexture shown through a RawImage, and recreates the
 * texture whenever the screen size changes. A static Show toggle controls the single registered
 * instance; debugOn flips visibility once and then resets itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class Ui3D : MonoBehaviour {
    private static Ui3D instance;

    public RenderTexture rTexture;
    public RawImage showTexture;

    public bool debugOn;

    private Camera ui3dCam;

    int width, height;

    private bool ownsTexture;

    private void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;

        rTexture.Release();
    }

    void Start ()
    {
        ui3dCam = GetComponent<Camera>();

        updateTextureDimensions();

        Show(false);
    }

    void Update ()
    {
        if (width != Screen.width || height != Screen.height)
            updateTextureDimensions();

        if (debugOn)
        {
            Show(!ui3dCam.enabled);
            debugOn = false;
        }
    }

    void updateTextureDimensions()
    {
        width = Screen.width;
        height = Screen.height;

        rTexture.Release();
        // Only textures this class created are destroyed; an assigned texture is released but not
        // destroyed.
        if (ownsTexture)
            Destroy(rTexture);
        rTexture = new RenderTexture(width, height, 24);
        ownsTexture = true;
        ui3dCam.targetTexture = rTexture;

        showTexture.texture = rTexture;

        Debug.Log("UI3D rTex: " + width + " x " + height);
    }

    public static void Show(bool value)
    {
        // Show does nothing when no instance is registered, such as before Awake or after
        // OnDestroy.
        if (instance)
        {
            instance.ui3dCam.enabled = value;
            instance.showTexture.enabled = value;
        }
    }
}
