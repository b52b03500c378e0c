/*
 * Places a world-space cursor where the mouse ray meets a horizontal plane 1.5 units above the
 * player. It turns the cursor to face away from the player and exposes that direction as the aim
 * vector. The cursor only updates when no recognised controller style is active and player input
 * isn't paused, and after a pause the visuals stay hidden for 0.1 s of unscaled time. Holding
 * MouseLook pushes the camera toward the cursor through CamRightStickMove, scaled by
 * cameraFalloff.
 */
using UnityEngine;

public class MouseCursor : MonoBehaviour
{
    public static MouseCursor instance;

    public float minCameraDistance;

    public float maxCameraDistance;

    public AnimationCurve cameraFalloff;

    public GameObject cursorVisuals;

    private Vector3 mousePosWorld;

    private Plane castPlane;

    private Ray castRay;

    private float hideDelay;

    /// <summary>
    /// Cursor position minus player position; GetAimVector returns its direction, and it keeps its
    /// last value while the cursor isn't updating.
    /// </summary>
    private Vector3 playerDiff;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
       if(instance == this)
       {
            instance = null;
       }
    }

    // Start is called before the first frame update
    void Start()
    {
        if (!Application.isEditor)
        {
            Cursor.lockState = CursorLockMode.Confined;
        }

        Cursor.visible = false;

        castPlane = default(Plane);
    }

    public bool ShouldShowCursor()
    {
        if(PlayerGlobal.instance.InputPaused())
        {
            // Every paused frame re-arms the delay, so the cursor only reappears 0.1 s after input
            // resumes.
            hideDelay = 0.1f;
            return false;
        }

        return true;
    }

    // Update is called once per frame
    void Update()
    {
        if(hideDelay > 0)
        {
            hideDelay -= Time.unscaledDeltaTime;
        }

        if (MouseCursor.IsMouseControlled() && ShouldShowCursor())
        {
            if (hideDelay <= 0)
            {
                cursorVisuals.SetActive(true);
            }
            updateCursor();
        }
        else
        {
            cursorVisuals.SetActive(false);
        }
    }

    private void updateCursor()
    {
        if (!Application.isEditor)
        {
            Cursor.lockState = CursorLockMode.Confined;
            Cursor.visible = false;
        }
        // Screen-point conversion is kept only when the ray misses the plane, e.g. when it runs
        // parallel to it.
        mousePosWorld = CameraMovementControl.instance.GetScreenPointInWorldSpace(Input.mousePosition);
        castPlane.SetNormalAndPosition(Vector3.up, PlayerGlobal.instance.transform.position + Vector3.up * 1.5f);
        castRay = PlayerGlobal.GetCamera().ScreenPointToRay(Input.mousePosition);
        float enter;
        if (castPlane.Raycast(castRay, out enter))
        {
            mousePosWorld = castRay.GetPoint(enter);
        }
        transform.position = mousePosWorld;

        playerDiff = transform.position - PlayerGlobal.instance.transform.position;

        float temp = Mathf.Atan2(playerDiff.normalized.x, playerDiff.normalized.z) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, temp, 0);

        if (Buttons.Held("MouseLook"))
        {
            float cameraDistance = playerDiff.magnitude;
            if (cameraDistance > minCameraDistance)
            {
                // Distance beyond minCameraDistance as a share of maxCameraDistance, clamped to
                // 0–1; e.g. min 2, max 8 and distance 6 give 0.5.
                float value = Mathf.Clamp((cameraDistance - minCameraDistance) / maxCameraDistance, 0, 1);
                if (CamRightStickMove.instance)
                {
                    CamRightStickMove.instance.OverrideAxis(playerDiff.normalized * cameraFalloff.Evaluate(value));
                }

            }
        }

    }

    public Vector3 GetAimVector()
    {
        return playerDiff.normalized;
    }


    public static bool IsMouseControlled()
    {
        // Any recognised controller style turns mouse control off.
        if(Buttons.GetDeviceType() == InControl.InputDeviceStyle.Unknown)
        {
            return true;
        }

        return false;
    }
}
