/*
 * Moves the camera rig after a tracked object and blends other focus points into its position.
 * Update smooths position toward the target, folds registered focus points into one point in list
 * order, applies limit pulls, then adds the right-stick offset. Focus points and limits last for
 * one Update only: the focus list is cleared and refilled with mainPoint at the end of Update, and
 * limits are emptied after use, so callers must re-submit them every frame. In cutscene mode
 * Update skips all of this, leaving the rig where it was placed and letting focus points pile up
 * until they are cleared. Other scripts reach the rig through the static instance set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraMovementControl : MonoBehaviour
{
    public static CameraMovementControl instance;

    public Transform trackTransform;
    Rigidbody trackBody;
    public bool useRigidBody;

    public float trackLerpSpeed;

    CameraRotationControl rotationControl;
    CamRightStickMove rightStick;

    Vector3 position;
    Vector3 tPos;
    Camera cam;

    bool cutSceneMode;

    /// <summary>
    /// A weighted target: str is the fraction of the way the running blend moves toward pos,
    /// defaulting to 1.
    /// </summary>
    public class CamFocusPoint
    {
        public Vector3 pos;
        public float str;

        public CamFocusPoint()
        {
            str = 1f;
        }

        public CamFocusPoint(Vector3 p, float s = 1f)
        {
            pos = p;
            str = s;
        }
    }

    private List<CamFocusPoint> focusPoints = new List<CamFocusPoint>();
    private CamFocusPoint mainPoint = new CamFocusPoint();
    /// <summary>
    /// Entries reused by AddFocusPoint(Vector3, float) so that call needs no new object.
    /// </summary>
    private CamFocusPoint[] focusPointPool = new CamFocusPoint[100];

    private int poolIndex;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// rotationControl is looked up in Start, so this must not be called before Start has run.
    /// </summary>
    public void SetCutsceneMode(bool on = true)
    {
        cutSceneMode = on;
        if (cutSceneMode)
        {
            rotationControl.enabled = false;
        }
        else
        {
            rotationControl.enabled = true;
        }
    }

    public bool IsInCutscene()
    {
        return cutSceneMode;
    }

    private void Start()
    {
        position = transform.position;
        cam = GetComponentInChildren<Camera>();
        rotationControl = GetComponentInChildren<CameraRotationControl>();
        rightStick = GetComponent<CamRightStickMove>();

        //create the focus pool
        for (int i = 0; i < focusPointPool.Length; i++)
        {
            focusPointPool[i] = new CamFocusPoint();
        }

        // With useRigidBody, the body's position is read instead of the transform's, which needs a
        // Rigidbody on trackTransform.
        if (trackTransform && useRigidBody)
        {
            trackBody = trackTransform.GetComponent<Rigidbody>();
        }
    }

    public void BecomeActive()
    {
        cam.enabled = true;
    }

    /// <summary>
    /// Teleports the tracked object and the rig together; with lockToPos the list ends up holding
    /// only mainPoint at pos, otherwise earlier points remain.
    /// </summary>
    public void SetPosition(Vector3 pos, bool lockToPos = true, bool instant = true)
    {
        if (trackTransform)
        {
            trackTransform.position = pos;
        }
        transform.position = position = pos;
        if (lockToPos)
        {
            ClearAllFocusPoints(false);
        }
        currentFocusPoint = pos;
        mainPoint.pos = position;
        mainPoint.str = 1f;
        canTrackFocus = true;
        if (lockToPos)
        {
            focusPoints.Add(mainPoint);
        }
        Debug.Log("SET POSITION CAM: " + transform.position);
    }

    private void Update()
    {
        if (canTrackFocus)
        {
            // While canTrackFocus is set, a main strength lowered by SetMainFocusStrength climbs
            // back by one per second, so from 0 it is full again after one second.
            if (mainPoint.str < 1f)
            {
                mainPoint.str += Time.deltaTime;
            }
            if (mainPoint.str > 1f)
            {
                mainPoint.str = 1f;
            }
        }
        if (!IsInCutscene())
        {
            if (trackBody != null)
            {
                tPos = trackBody.position;
            }
            else if (trackTransform)
            {
                tPos = trackTransform.position;
            }

            // After StartCamYTracking(t), the target height blends from the stored start height to
            // the live one over t seconds. Otherwise a player who is off the ground and off
            // ladders keeps the current height, so jumps do not move the rig vertically.
            if (yLerpTime > 0 && yLerpValue < 1)
            {
                yLerpValue += Time.deltaTime / yLerpTime;
                tPos.y = Mathf.Lerp(startLerpY, tPos.y, yLerpValue);
            }
            else
            {
                if (PlayerGlobal.instance && !PlayerGlobal.instance.IsOnGround() && !PlayerGlobal.instance.IsOnLadder())
                {
                    tPos.y = position.y;
                }
            }

            // Frame-rate dependent smoothing: trackLerpSpeed 5 with 0.02 s frames closes 10% of
            // the gap.
            position = Vector3.Lerp(position, tPos, Time.deltaTime * trackLerpSpeed);
            currentFocusPoint = getFocusPoint();
            transform.position = applyLimitations(currentFocusPoint);
            if (rightStick)
            {
                transform.position += rightStick.GetVector();
            }

            // Because the list is cleared here and mainPoint re-added, points added by other
            // scripts after this line are used in the next Update, once.
            focusPoints.Clear();

            mainPoint.pos = position;
            if (trackTransform)
            {
                focusPoints.Add(mainPoint);
            }
        }
    }

    public void ClearFocusPoint(CamFocusPoint fp)
    {
        focusPoints.Remove(fp);
    }

    float yLerpValue;
    float yLerpTime;
    float startLerpY;

    /// <summary>
    /// StartCamYTracking does not reset yLerpValue, so after a blend finishes StopCamYTracking must
    /// be called before the next start, or the new blend is skipped.
    /// </summary>
    public void StopCamYTracking()
    {
        yLerpValue = 0;
        yLerpTime = 0;
    }

    public void StartCamYTracking(float lerpTime = 1f)
    {
        yLerpTime = lerpTime;
        startLerpY = position.y;
    }

    /// <summary>
    /// Uses the same height rule as Update, but also holds height while the player is falling
    /// injured; a lerp factor of 1 lands exactly on the target, then the list is reset to mainPoint
    /// alone. Without PlayerGlobal.instance or trackTransform, nothing happens.
    /// </summary>
    private void snapToFocus()
    {
        if (PlayerGlobal.instance && trackTransform != null)
        {
            if (trackBody != null)
            {
                tPos = trackBody.position;
            }
            else
            {
                tPos = trackTransform.position;
            }

            if (PlayerGlobal.instance)
            {
                if (!PlayerGlobal.instance.IsOnGround() && !PlayerGlobal.instance.IsOnLadder() || PlayerGlobal.instance.IsFallingInjured())
                {
                    tPos.y = position.y;
                }
            }
            position = Vector3.Lerp(position, tPos, 1f);
            transform.position = position;
            ClearAllFocusPoints();
            mainPoint.pos = position;
            focusPoints.Add(mainPoint);
        }
    }

    public void SetMainFocusStrength(float str)
    {
        mainPoint.str = str;
    }

    bool canTrackFocus;

    public void CanTrackFocus(bool able)
    {
        canTrackFocus = able;
    }

    Vector3 currentFocusPoint;

    /// <summary>
    /// The blend is sequential from the origin: each point moves p toward its pos by its str. With
    /// mainPoint at (0,0,0) with strength 1, then (10,0,0) at 0.5, p becomes (5,0,0); adding
    /// (0,0,10) at 0.5 gives (2.5,0,5). Later points weigh more, and a main strength below 1 leaves
    /// p partly pulled toward the origin.
    /// </summary>
    private Vector3 getFocusPoint()
    {
        Vector3 p = Vector3.zero;
        Vector3 delta;
        for (int i = 0; i < focusPoints.Count; i++)
        {
            delta = (focusPoints[i].pos - p) * focusPoints[i].str;
            p += delta;
        }

        // The additive point offsets the result by its distance from the first listed point times
        // its strength, which decays by one per second until it is no longer above zero.
        if (focusPoints.Count > 0 && addFocusPoint.str > 0)
        {
            delta = (addFocusPoint.pos - focusPoints[0].pos) * addFocusPoint.str;
            if (addFocusPoint.str > 0)
            {
                addFocusPoint.str -= Time.deltaTime;
            }
            return p + delta;
        }
        else
        {
            return p;
        }
    }

    private CamFocusPoint addFocusPoint = new CamFocusPoint(Vector3.zero, 0);

    public void SetAdditiveFocusPoint(Vector3 p, float str)
    {
        addFocusPoint.pos = p;
        addFocusPoint.str = str;
    }

    private List<CamFocusPoint> camLimitList = new List<CamFocusPoint>();

    /// <summary>
    /// Returns the smoothed tracked position before focus blending, limits and the stick offset;
    /// GetFocusPos returns the blended point before limits.
    /// </summary>
    public Vector3 GetMainFocusPoint()
    {
        return position;
    }

    /// <summary>
    /// Pulls are summed, not chained: two limits of 0.5 toward the same point move p all the way to
    /// it, and strengths adding past 1 carry p beyond it. The list is emptied, so each limit
    /// applies once.
    /// </summary>
    private Vector3 applyLimitations(Vector3 p)
    {
        Vector3 delta;
        float tweenVal = 0f;
        Vector3 dVector = Vector3.zero;
        for (int i = 0; i < camLimitList.Count; i++)
        {
            delta = (camLimitList[i].pos - p) * camLimitList[i].str;
            tweenVal += camLimitList[i].str;
            dVector += delta;
        }

        p += dVector;

        camLimitList.Clear();

        return p;
    }

    Vector3 camLimitVector, camLimitStart;
    float camLimitTween;

    public void Limit(CamFocusPoint limit)
    {
        camLimitList.Add(limit);
    }


    public Vector3 GetFocusPos()
    {
        return currentFocusPoint;
    }



    public struct CameraLimiter
    {
        public Vector3 point;
        public float influence;
    }

    public void AddFocusPoint(CamFocusPoint fp)
    {
        focusPoints.Add(fp);
    }

    /// <summary>
    /// Slots are reused round-robin, so more than 100 calls between clears put the same object in
    /// the list twice, holding the newer values.
    /// </summary>
    public void AddFocusPoint(Vector3 p, float power)
    {
        focusPointPool[poolIndex].pos = p;
        focusPointPool[poolIndex].str = power;
        focusPoints.Add(focusPointPool[poolIndex]);
        poolIndex++;
        if (poolIndex >= focusPointPool.Length)
        {
            poolIndex = 0;
        }
    }

    public void DisableMainCamera()
    {
        if (cam)
        {
            cam.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Snapping happens before reactivation, so the camera reappears at the tracked object.
    /// </summary>
    public void EnableMainCamera(bool snapPlayer = true)
    {
        if (snapPlayer)
        {
            snapToFocus();
        }
        if (cam)
        {
            cam.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// With forceUpdate, Update runs immediately, which outside cutscenes moves the rig and re-adds
    /// mainPoint.
    /// </summary>
    public void ClearAllFocusPoints(bool forceUpdate = false)
    {
        focusPoints.Clear();
        if (forceUpdate)
        {
            Update();
        }
    }

    /// <summary>
    /// Sets the screen point's depth to the camera-to-player distance, so the result lies at the
    /// player's distance from the camera; returns zero without a camera or player.
    /// </summary>
    public Vector3 GetScreenPointInWorldSpace(Vector3 p)
    {
        if (cam && PlayerGlobal.instance)
        {
            p.z = Vector3.Distance(cam.transform.position, PlayerGlobal.instance.transform.position);
            return cam.ScreenToWorldPoint(p);
        }
        else
        {
            return Vector3.zero;
        }
    }
}
