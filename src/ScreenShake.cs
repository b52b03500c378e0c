/*
 * Singleton that jitters this transform's local position around the position captured in Start.
 * Static entry points set per-axis shake, directional shake and recoil. Each one has a power, a
 * frame count and a per-step change, and is optionally weakened by the source's distance from
 * CameraMovementControl. FixedUpdate steps these counters once per physics step. Update builds a
 * fresh random offset each rendered frame from the current powers, skips while paused, and keeps
 * it for GetOffset.
 */
using UnityEngine;

public class ScreenShake : MonoBehaviour
{
    /// <summary>
    /// Global multiplier on the applied position only; GetOffset returns the offset before this
    /// scaling.
    /// </summary>
    public static float MasterShake = 1;
    /// <summary>
    /// Converts power to distance: the random factor lies in [-0.5, 0.5), so power 1 moves up to
    /// about ±0.05 units.
    /// </summary>
    public float ShakeUnits = 0.1f;

    public static ScreenShake instance;
    /// <summary>
    /// Added to the shake power every frame, so a non-zero value gives a constant base jitter.
    /// </summary>
    [HideInInspector]
    public float offsetX;
    [HideInInspector]
    public float offsetY;


    float _shakeX;
    float _shakeY;

    int _shakeFramesX;
    int _shakeFramesY;

    /// <summary>
    /// Amount added to the matching power on every physics step.
    /// </summary>
    float _shakeDampX;
    float _shakeDampY;

    Vector2 _shakeVector;
    float _shakeVectorPower;
    int _shakeVectorFrames;
    float _shakeVectorDamp;

    Vector3 _recoilVector;
    float _recoilPower;
    float _recoilFrames;
    float _recoilDamp;

    /// <summary>
    /// Any local position set by other code is overwritten every frame with this base plus the
    /// offset.
    /// </summary>
    Vector3 _basePos;

    Vector3 normal;

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Assigned here rather than in Awake, so static calls made before Start are dropped.
        instance = this;
        Debug.Log("**** SET SCREEN SHAKE CAMERA: " + this.name);
        _shakeDampX = 1f;
        _shakeDampY = 1f;
        _shakeX = 0;
        _shakeY = 0;

        _shakeFramesX = 0;
        _shakeFramesY = 0;

        _recoilDamp = 1f;

        _basePos = transform.localPosition;
    }

    public static void SetMasterShake(float value)
    {
        MasterShake = value;
        Debug.Log("Master Screenshake set to: " + MasterShake);
    }

    const float maxShakeDistance = 30f;
    const float minShakeDistance = 30f;

    void FixedUpdate()
    {
        // Reassigned every physics step, so whichever component steps last becomes the target of
        // the static calls.
        instance = this;

        updateShake();
    }

    void Update()
    {
        
        UpdatePosition();
    }


    Vector3 finalOffset;


    void UpdatePosition()
    {
        if (UIMenuPauseController.instance != null)
        {
            if (UIMenuPauseController.instance.IsPaused())
            {
                return;
            }
        }

        // One random factor for the whole vector, so this part moves only back and forth along the
        // chosen direction.
        float dampingShake = Random.Range(-500, 500) / 1000f;

        Vector2 vectorShake = _shakeVector * dampingShake * _shakeVectorPower;

        float sx = _shakeX + offsetX;
        float sy = _shakeY + offsetY;



        finalOffset = new Vector3((Random.Range(-500, 500) / 1000f * sx + vectorShake.x) * ShakeUnits,
                                (Random.Range(-500, 500) / 1000f * sy + vectorShake.y) * ShakeUnits,
                                   0);

        Vector3 r = _recoilVector * Random.Range(-0.5f, 0.5f) * _recoilPower;

        // The recoil direction is treated as world space and turned into this transform's frame by
        // the inverse rotation.
        finalOffset += Quaternion.Inverse(transform.rotation) * r;

        transform.localPosition = _basePos + (finalOffset * MasterShake);



    }

    public Vector3 GetOffset()
    {
       return finalOffset;
    }

    /// <summary>
    /// The ramps are linear. For example, shakeX(2, 10, 0) gives a damping of -0.2, so power falls
    /// 2, 1.8, 1.6 and is forced to 0 on the tenth step, about 0.2 s at 50 steps per second. A
    /// frame count of zero leaves the power in place until a stop call.
    /// </summary>
    void updateShake()
    {
        if (_shakeFramesX > 0)
        {
            _shakeX += _shakeDampX;
            _shakeFramesX--;
            if (_shakeFramesX == 0)
            {
                _shakeX = 0;
            }
        }

        if (_shakeFramesY > 0)
        {

            _shakeY += _shakeDampY;
            _shakeFramesY--;
            if (_shakeFramesY == 0)
            {
                _shakeY = 0;
            }
        }

        if (_recoilFrames > 0)
        {
            _recoilPower += _recoilDamp;
            _recoilFrames--;
            if (_recoilFrames == 0)
            {
                _recoilPower = 0;
            }
        }

        if (_shakeVectorFrames > 0)
        {
            _shakeVectorPower += _shakeVectorDamp;
            _shakeVectorFrames--;
            if (_shakeVectorFrames == 0)
            {
                _shakeVectorPower = 0;
            }
        }
    }
    /// <summary>
    /// Clears only the X and Y shake; vector shake and recoil keep running.
    /// </summary>
    public static void StopShake()
    {
        if (instance)
        {
            instance.stopShake();
        }

    }

    public void stopShake()
    {
        StopShakeX();
        StopShakeY();
    }

    public static void StopShakeX()
    {
        if (instance)
        {
            instance.stopShakeX();
        }
    }

    void stopShakeX()
    {
        instance._shakeX = 0;
        instance._shakeFramesX = 0;
        instance._shakeDampX = 0;
    }


    public static void StopShakeY()
    {
        if (instance)
        {
            instance.stopShakeY();
        }
    }

    public void stopShakeY()
    {
        _shakeY = 0;
        _shakeFramesY = 0;
        _shakeDampY = 0;
    }

    public void ShakeX(float power, int numFrames = 60, float finalPower = -1, GameObject source = null)
    {
        if (source)
        {
            power = power * CalculateFalloffMultiplier(source.transform.position);
        }

        if (instance)
        {
            instance.shakeX(power, numFrames, finalPower);
        }
    }

    /// <summary>
    /// A request weaker than the current power is ignored. An equal or stronger one replaces the
    /// power, frame count and damping. A negative finalPower holds the power constant for the whole
    /// duration.
    /// </summary>
    void shakeX(float power, int numFrames = 60, float finalPower = -1)
    {
        if (power < _shakeX)
        {
        
            return;
        }

        this._shakeX = power;
        this._shakeFramesX = numFrames;

        if (finalPower >= 0)
        {
            this._shakeDampX = (finalPower - power) / Mathf.Floor(numFrames);
        }
        else
        {
            _shakeDampX = 0;
        }
    }


    public static void ShakeY(float power, int numFrames = 60,  float finalPower = -1, GameObject source = null)
    {
        if (source)
        {
            power = power * CalculateFalloffMultiplier(source.transform.position);
        }

        if (instance)
        {
            instance.shakeY(power, numFrames, finalPower);
        }
    }

    public void shakeY(float power, int numFrames = 60, float finalPower = -1)
    {

        if (power < _shakeY)
        {
            
            return;
        }

        this._shakeY = power;
      
        this._shakeFramesY = numFrames;

        if (finalPower >= 0)
        {
            this._shakeDampY = (finalPower - power) / Mathf.Floor(numFrames);

        }
        else
        {
            _shakeDampY = 0;
        }
    }

    /// <summary>
    /// Its default finalPower of 0 fades the shake out, unlike ShakeX and ShakeY, whose default of
    /// -1 holds the power constant.
    /// </summary>
    public static void ShakeXY(float xp, float yp, int numFrames = 8, float finalPower = 0, GameObject source = null)
    {
        if (source)
        {
            float mult = CalculateFalloffMultiplier(source.transform.position);
            xp *= mult;
            yp *= mult;
        }

        if (instance)
        {
            instance.shakeXY(xp, yp, numFrames, finalPower);
        }
    }

    /// <summary>
    /// Forwards without a source, so falloff already applied by the caller is not applied again.
    /// </summary>
    void shakeXY(float xp, float yp, int numFrames, float finalPower = 0)
    {
        //clump these together, they cant be separate
        ShakeX(xp, numFrames, finalPower);
        ShakeY(yp, numFrames, finalPower);
    }

    public static void Shake(float p, int numFrames, float finalPower = 0, GameObject source = null)
    {
        if (source)
        {
            p = p * CalculateFalloffMultiplier(source.transform.position);
        }

        if (instance)
        {
            instance.shakeXY(p, p, numFrames, finalPower);
        }
    }

    public static void Recoil(Vector3 dir, float power, int numFrames, GameObject source = null)
    {
        if (source)
        {
            power = power * CalculateFalloffMultiplier(source.transform.position);
        }

        if (instance)
        {
            instance.recoil(dir, power, numFrames);
        }
    }

    /// <summary>
    /// Negative power is ignored. Otherwise recoil always replaces the current one and fades
    /// linearly to zero, whatever its strength. A zero dir normalises to zero and gives no
    /// movement.
    /// </summary>
    void recoil(Vector3 dir, float power, int numFrames)
    {
        if (power >= 0)
        {
            this._recoilPower = power;
            this._recoilFrames = numFrames;
            this._recoilDamp = (0 - power) / Mathf.Floor(numFrames);
            this._recoilVector = dir.normalized;
        }
    }


    public static void ShakeVector(Vector2 dir, float scale, int noiseScale, float reduction = -1, GameObject source = null)
    {
        if (source)
        {
            scale = scale * CalculateFalloffMultiplier(source.transform.position);
        }

        if (instance)
        {
            instance.shakeVector(dir, scale, noiseScale, reduction);
        }
    }

    /// <summary>
    /// Follows the same rule as shakeX: weaker requests are dropped, and a negative finalPower
    /// holds the power constant.
    /// </summary>
    void shakeVector(Vector2 dir, float power, int numFrames, float finalPower = -1)
    {
        if (power < _shakeVectorPower)
        {
           
            return;
        }

        this._shakeVector = dir.normalized;
        this._shakeVectorPower = power;

        this._shakeVectorFrames = numFrames;

        if (finalPower >= 0)
        {
            this._shakeVectorDamp = (finalPower - power) / Mathf.Floor(numFrames);
        }
        else
        {
            _shakeVectorDamp = 0;
        }
    }

    /// <summary>
    /// Returns 1 while ScreenShake.instance or CameraMovementControl.instance is not set.
    /// </summary>
    public static float CalculateFalloffMultiplier(Vector3 sourcePoint)
    {
        if (instance == null || CameraMovementControl.instance == null)
        {
            return 1;
        }
        return instance.calculateFalloffMultiplier(CameraMovementControl.instance.transform.position, sourcePoint, maxShakeDistance, minShakeDistance);
    }

    float calculateFalloffMultiplier(Vector3 listenerPoint, Vector3 sourcePoint, float minDist, float maxDist)
    {
        Vector3 diff = listenerPoint - sourcePoint;

        // With both distances at 30: d = 20 gives a negative value and returns 1. d = 45 gives v =
        // 0.5, so the result is 0.75. At d = 60 and beyond the result is clamped to 0.
        float v = (diff.magnitude - minDist) / maxDist;

        if (v < 0)
        {
            return 1;
        }

        v = 1 - (v * v);

        if (v < 0)
        {
            v = 0;
        }

        if (v > 1)
        {
            v = 1;
        }

        return v;
    }
}
