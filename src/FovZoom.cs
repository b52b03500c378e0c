/*
 * Drives the Cinemachine lens field of view for two effects that add together: a zoom that starts
 * at a narrowed value and eases back to the current base, and a shake that jitters the FOV each
 * frame. The virtual camera is found lazily under CameraMovementControl, so nothing is applied
 * until that object exists. Shake strength is stepped in FixedUpdate, while the random offset and
 * the zoom are applied in Update.
 */
using UnityEngine;


public class FovZoom : MonoBehaviour
{
    public static FovZoom instance;

    float fovZoom;
    /// <summary>
    /// Zoom progress in seconds. -1 marks a freshly started zoom, which Update turns into 0 on the
    /// next frame so that frame shows the full zoom.
    /// </summary>
    float timer;
    float maxTime;
    float baseFov = 7f;
    float currentBaseFov = 7f;

    Cinemachine.CinemachineVirtualCamera theCamera;
    AnimationCurve zoomCurve;

    private float _shake;
    private int _shakeFrames;
    private float _shakeDamp;

    private float shakeOffset;

    void Awake() {
        instance = this;
    }

    public void SetBaseFov(float newFov = 7f) {
        currentBaseFov = baseFov = newFov;

        if (theCamera != null) {
            theCamera.m_Lens.FieldOfView = baseFov;
        }
    }

    void FixedUpdate() {
        updateShake();
    }

    void Update() {
        if (theCamera == null && CameraMovementControl.instance != null) {
            theCamera = CameraMovementControl.instance.GetComponentInChildren<Cinemachine.CinemachineVirtualCamera>();
            if (theCamera != null) {
                // Only baseFov is read from the lens. currentBaseFov, which the zoom returns to,
                // changes only through SetBaseFov and SetCurrentBaseZoom.
                baseFov = theCamera.m_Lens.FieldOfView;
            }
        }

        if (theCamera != null) {
            updateShakePosition();
            if (timer < maxTime) {
                if (timer < 0) {
                    timer = 0;
                }
                else {
                    // Unscaled time keeps the zoom moving while GameTools has slowed
                    // Time.timeScale for a hit pause.
                    timer += Time.unscaledDeltaTime;
                    if (timer > maxTime) {
                        timer = maxTime;
                    }
                }

                float t = timer / maxTime;

                if (theCamera) {
                    if (zoomCurve == null) {

                        theCamera.m_Lens.FieldOfView = Mathf.Lerp(fovZoom, currentBaseFov, t) + shakeOffset;
                    }
                    else {


                        theCamera.m_Lens.FieldOfView = Mathf.Lerp(fovZoom, currentBaseFov, zoomCurve.Evaluate(t)) + shakeOffset;
                    }
                }
            }
            else {
                theCamera.m_Lens.FieldOfView = currentBaseFov + shakeOffset;
            }
        }
    }

    public void ZoomTemp(float f, float t) {
        // A new zoom is dropped while timer is above zero and below maxTime.
        if (timer > 0 && timer < maxTime) {
            return; // ignore lower priority zoom
        }

        // temporary zoom (used for on-hits)
        timer = -1;

        maxTime = t;
        zoomCurve = null;
        if (theCamera) {
            // Example: base 7 and f 0.2 give fovZoom 5.6, which Update lerps linearly back to 7
            // over t seconds.
            theCamera.m_Lens.FieldOfView = fovZoom = currentBaseFov * (1f - f); // lerps back up to fov
        }
    }

    public void ResetZoom() {
        timer = -1;
    }

    public void SetCurrentBaseZoom(float cbz) {
        currentBaseFov = cbz;
    }

    public void Zoom(float f, float t, AnimationCurve tweenCurve = null) {
        timer = -1;

        maxTime = t;
        zoomCurve = tweenCurve;
        if (theCamera) {
            theCamera.m_Lens.FieldOfView = fovZoom = currentBaseFov * (1f - f);
        }
    }

    public float GetFov() {
        return fovZoom;
    }

    private void updateShake() {
        if (_shakeFrames > 0) {
            _shake += _shakeDamp;
            _shakeFrames--;
            if (_shakeFrames == 0) {
                _shake = 0;
            }
        }
    }

    public void Shake(float power, int numFrames = 60, float finalPower = -1) {
        // A weaker shake never replaces one that is still stronger.
        if (power < _shake) {
            return;
        }

        _shake = power;
        _shakeFrames = numFrames;

        if (finalPower >= 0) {
            // Example: power 4 over 60 frames with finalPower 0 gives a step of -4/60, so the
            // amplitude falls linearly toward zero over those fixed steps.
            _shakeDamp = (finalPower - power) / Mathf.Floor(numFrames);
        }
        else {
            _shakeDamp = 0;
        }
    }

    private void updateShakePosition() {
        // Integer Random.Range excludes the upper bound, so the factor lies between -1 and -0.001
        // and the shake only ever narrows the FOV, by up to the full amplitude.
        float orthoOffset = Random.Range(-1000, 0) / 1000f;

        shakeOffset = orthoOffset * _shake;
    }
}
