using UnityEngine;

/// <summary>
/// Puts on scene objects to move them against the camera shake; a ShakeFactor of 1 leaves them
/// still.
/// </summary>
public class AdjustShakeableObject : MonoBehaviour {

    [Tooltip("This object's shake delta will be adjusted by this factor")]
    public float ShakeFactor;

    private Vector3 m_startingPosition;
    public Vector3 StartingPosition { get { return m_startingPosition; } }

    void Awake()
    {
        // Base position taken in Awake; shake offsets are always applied to it, not added up.
        m_startingPosition = transform.localPosition;
    }
}

/// <summary>
/// Singleton that moves the main camera's local position by an eased offset in LateUpdate for
/// _shakeTime seconds.
/// </summary>
public class CameraShake : MonoBehaviour {

    #region === Singleton ===

    /// <summary>
    /// Once the instance is destroyed, Instance returns null instead of making a new object during
    /// teardown.
    /// </summary>
    private static bool _isDestroying = false;

    private static CameraShake _instance = null;

    /// <summary>
    /// The current instance of the CameraShake class.
    /// If an instance doesn't exist, create a new one.
    /// </summary>
    public static CameraShake Instance
    {
        get
        {
            if (_instance == null && !_isDestroying)
            {
                _instance = FindObjectOfType<CameraShake>();

                if (_instance == null)
                {
                    GameObject gameMusicGO = new GameObject();
                    gameMusicGO.name = "_CameraShake";
                    _instance = gameMusicGO.AddComponent<CameraShake>();

                    // The created object survives scene loads, so OnLevelWasLoaded has to find the
                    // new camera.
                    DontDestroyOnLoad(gameMusicGO);
                }
            }

            return _instance;
        }
    }

    void OnDestroy()
    {
        _isDestroying = true;
    }
    #endregion

    [SerializeField]
    private CameraEaseMode _easeInXMode;

    [SerializeField]
    private CameraEaseMode _easeInYMode;

    [SerializeField]
    private bool _useUnscaledTime = false;

    public System.Action OnShakeStart;
    public System.Action OnShakeEnd;

    private Camera _attachedCamera;
    private Vector3 _target;
    private Vector3 _newPosition;
    private Vector3 _lastPosition;
    private Vector3 _posDelta;
    private Vector3 _startingPosition;
    private Vector3 _shakeDelta;

    private AdjustShakeableObject[] _sceneAdjustedObjects;

    private bool _isShaking = false;
    private bool _isPaused = false;
    private bool _searchedAdjustedObjs = false;
    private float _time;
    private float _angleX;
    private float _angleY;
    private float _angleIncrementX;
    private float _angleIncrementY;
    private float _deltaTime;

    public bool IsShaking { get { return _isShaking; } }
    public bool IsPaused { get { return _isPaused; } }

    [SerializeField]
    private bool _shakeInX = true;

    [SerializeField]
    private CameraShakeMode _shakeInXMode = CameraShakeMode.CHAOTIC;

    [SerializeField]
    private float _shakeStrengthInX = 1.0f;

    [SerializeField]
    private bool _shakeInY = true;

    [SerializeField]
    private CameraShakeMode _shakeInYMode = CameraShakeMode.CHAOTIC;

    [SerializeField]
    private float _shakeStrengthInY = 1.0f;

    [SerializeField]
    private float _shakeTime = 0.5f;

    #region MonoBehaviour Methods

    void Awake()
    {
        _attachedCamera = Camera.main;

        if (_attachedCamera != null)
        {
            _startingPosition = _lastPosition = _newPosition = _attachedCamera.transform.localPosition;
        }

        _isPaused = false;
        _isShaking = false;
        _searchedAdjustedObjs = false;
    }

    void OnDisable()
    {
        if ( _attachedCamera != null )
        {
            // Sets world position from a local-position value; the two match only when the camera
            // has no parent.
            _attachedCamera.transform.position = _startingPosition;
        }
    }

    //Called manually
    public void OnLevelWasLoaded(int level)
    {
        _attachedCamera = Camera.main;
        if (_attachedCamera == null)
        {
            Debug.LogWarning("[CameraShake] Could not find a camera in this scene (" + SceneManagerHelper.ActiveSceneName + ")!"); 
        }
        else
        {
            _startingPosition = _attachedCamera.transform.localPosition;
        }

        // Finds the new scene's adjusted objects so destroyed ones from the old scene aren't used.
        _sceneAdjustedObjects = UnityEngine.Object.FindObjectsOfType<AdjustShakeableObject>();
        _searchedAdjustedObjs = true;
    }

    void LateUpdate()
    {
        if (_attachedCamera == null)
        {
            return;
        }

        if (!_searchedAdjustedObjs)
        {
            _sceneAdjustedObjects = UnityEngine.Object.FindObjectsOfType<AdjustShakeableObject>();
            _searchedAdjustedObjs = true;
        }

        // The camera gets the change since last frame, not the absolute offset, so other camera
        // movement still applies.
        _lastPosition = _newPosition;
        _shakeDelta.Set(0, 0, 0);

        // Time stops during pauses and specials, so the shake continues afterwards instead of
        // ending early.
        if (_isShaking && !_isPaused && !StageController.IsGamePaused && !StageController.SpecialInAction)
        {
            _deltaTime = _useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            _time += _deltaTime;

            if (_shakeInX)
            {
                switch (_shakeInXMode)
                {
                case CameraShakeMode.CHAOTIC:
                    _target.x = Random.Range(-_shakeStrengthInX, _shakeStrengthInX);
                    break;

                case CameraShakeMode.SINE:
                    // The angle rises 360/_shakeTime degrees per second, one full wave per shake;
                    // with 0.5 s that is 720 per second.
                    _angleX += _angleIncrementX * _deltaTime;
                    _target.x = Mathf.Sin(_angleX * Mathf.Deg2Rad) * _shakeStrengthInX;
                    break;

                case CameraShakeMode.COSINE:
                    _angleX += _angleIncrementX * _deltaTime;
                    _target.x = Mathf.Cos(_angleX * Mathf.Deg2Rad) * _shakeStrengthInX;
                    break;
                }

                // WILL ALWAYS START IN ZERO
                _newPosition.x = Ease(0, _target.x, _time / _shakeTime, _easeInXMode);
                _shakeDelta.x = _newPosition.x - _lastPosition.x;
            }

            if (_shakeInY)
            {
                switch (_shakeInYMode)
                {
                case CameraShakeMode.CHAOTIC:
                    _target.y = Random.Range(-_shakeStrengthInY, _shakeStrengthInY);
                    break;

                case CameraShakeMode.SINE:
                    _angleY += _angleIncrementY * _deltaTime;
                    _target.y = Mathf.Sin(_angleY * Mathf.Deg2Rad) * _shakeStrengthInY;
                    break;

                case CameraShakeMode.COSINE:
                    _angleY += _angleIncrementY * _deltaTime;
                    _target.y = Mathf.Cos(_angleY * Mathf.Deg2Rad) * _shakeStrengthInY;
                    break;
                }

                // WILL ALWAYS START IN ZERO
                _newPosition.y = Ease(0, _target.y, _time / _shakeTime, _easeInYMode);
                _shakeDelta.y = _newPosition.y - _lastPosition.y;
            }

            // Checked before the delta is applied, so the last frame still moves the camera.
            if (_time >= _shakeTime)
            {
                _newPosition.Set(0, 0, 0);
                _shakeDelta = _newPosition - _lastPosition;
                EndShake();
            }

            _attachedCamera.transform.localPosition += _shakeDelta;

            // handle adjusted bg objects
            if (_sceneAdjustedObjects != null)
            {
                _posDelta.x = _shakeDelta.x;
                // y uses the shake's own offset, so the camera's resting height is not added.
                _posDelta.y = _newPosition.y;

                for (int i = 0; i < _sceneAdjustedObjects.Length; ++i)
                {
                    if (_sceneAdjustedObjects[i] == null)
                    {
                        continue;
                    }

                    // With ShakeFactor 0.25 and a delta x of 0.4, the object sits 0.3 from its
                    // start.
                    _sceneAdjustedObjects[i].transform.localPosition = _sceneAdjustedObjects[i].StartingPosition + (1f - _sceneAdjustedObjects[i].ShakeFactor) * _posDelta;
                }
            }
        }
    }

    #endregion

    #region Public Methods

    public void PauseShake(bool pause)
    {
        _isPaused = pause;
    }

    /// <summary>
    /// Clears pause so a later Shake is not left frozen.
    /// </summary>
    public void StopShake()
    {
        _isPaused = false;
        EndShake();
    }

    private void EndShake()
    {
        _isShaking = false;

        // Listeners are called as the shake ends, before the last delta is applied that frame.
        if (OnShakeEnd != null)
        {
            OnShakeEnd();
        }
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Starts a new shake on the object using the currently set shake parameters.
    /// </summary>
    public void Shake()
    {
        // A shake already running is never replaced; call StopShake first.
        if (_isShaking)
        {
            return;
        }
        _isPaused = false;

        if (!_shakeInX && !_shakeInY)
        {
            Debug.LogWarning("[CameraShake] Shake direction not set!");
            return;
        }

        if (_attachedCamera == null)
        {
            Debug.LogWarning("[CameraShake] Camera reference was lost! Trying to find a new one.");
            // Looks on this object first, then falls back to the main camera.
            _attachedCamera = GetComponent<Camera>();
            if (_attachedCamera == null) 
            {
                Camera newCam = Camera.main;
                if (newCam == null)
                {
                    Debug.LogError("[CameraShake] No Camera Found!");
                    return;
                }

                _attachedCamera = newCam;
            }
        }

        _target.Set(0f, 0f, _attachedCamera.transform.localPosition.z);
        _angleX = 0;
        _angleY = 0;
        // One full wave over the shake: 0.5 s gives 720 degrees per second.
        _angleIncrementX = (1 / _shakeTime) * 360;
        _angleIncrementY = (1 / _shakeTime) * 360;

        // Positions start at zero so the first delta is measured from the unshaken camera.
        _lastPosition.Set(0, 0, 0);
        _newPosition.Set(0, 0, 0);
        _shakeDelta.Set(0, 0, 0);

        _time = 0;
        _isShaking = true;

        if (OnShakeStart != null)
        {
            OnShakeStart();
        }
    }

    /// <summary>
    /// Configures and Trigger a shake only on the X axis.
    /// The Camera will always start and end its shake at the same place.
    /// A "sine" shake will always start increasing in the positive direction.
    /// A "cosine" shake will always start increasing in the negative direction.
    /// </summary>
    /// <param name="shakeInXMode">Type of shake in the X axis.</param>
    /// <param name="easeInXMode">Direction of the ease for shakes in the X axis.</param>
    /// <param name="shakeStrengthInX">Strength of the shake in the X axis.</param>
    /// <param name="shakeTime">Shake duration in seconds.</param>
    /// <param name="useUnscaledTime">Whether or not to use unscaled time for shake calculation.</param>
    /// <returns></returns>
    public void ShakeInX(CameraShakeMode shakeInXMode, CameraEaseMode easeInXMode, float shakeStrengthInX, float shakeTime, bool useUnscaledTime)
    {
        Shake(true, shakeInXMode, easeInXMode, shakeStrengthInX, false, CameraShakeMode.CHAOTIC, CameraEaseMode.CONSTANT, 0, shakeTime, useUnscaledTime);
    }

    /// <summary>
    /// Configures and Trigger a shake only on the Y axis.
    /// The Camera will always start and end its shake at the same place.
    /// A "sine" shake will always start increasing in the positive direction.
    /// A "cosine" shake will always start increasing in the negative direction.
    /// </summary>
    /// <param name="shakeInYMode">Type of shake in the Y axis.</param>
    /// <param name="easeInYMode">Direction of the ease for shakes in the Y axis.</param>
    /// <param name="shakeStrengthInY">Strength of the shake in the Y axis.</param>
    /// <param name="shakeTime">Shake duration in seconds.</param>
    /// <param name="useUnscaledTime">Whether or not to use unscaled time for shake calculation.</param>
    /// <returns></returns>
    public void ShakeInY(CameraShakeMode shakeInYMode, CameraEaseMode easeInYMode, float shakeStrengthInY, float shakeTime, bool useUnscaledTime)
    {
        Shake(false, CameraShakeMode.CHAOTIC, CameraEaseMode.CONSTANT, 0, true, shakeInYMode, easeInYMode, shakeStrengthInY, shakeTime, useUnscaledTime);
    }

    /// <summary>
    /// Configures and Trigger a shake.
    /// The Camera will always start and end its shake at the same place.
    /// A "sine" shake will always start increasing in the positive direction.
    /// A "cosine" shake will always start increasing in the negative direction.
    /// </summary>
    /// <param name="shakeInX">Whether or not to shake in the X axis.</param>
    /// <param name="shakeInXMode">Type of shake in the X axis.</param>
    /// <param name="easeInXMode">Direction of the ease for shakes in the X axis.</param>
    /// <param name="shakeStrengthInX">Strength of the shake in the X axis.</param>
    /// <param name="shakeInY">Whether or not to shake in the Y axis.</param>
    /// <param name="shakeInYMode">Type of shake in the Y axis.</param>
    /// <param name="easeInYMode">Direction of the ease for shakes in the Y axis.</param>
    /// <param name="shakeStrengthInY">Strength of the shake in the Y axis.</param>
    /// <param name="shakeTime">Shake duration in seconds.</param>
    /// <param name="useUnscaledTime">Whether or not to use unscaled time for shake calculation.</param>
    /// <returns></returns>
    public void Shake(bool shakeInX, CameraShakeMode shakeInXMode, CameraEaseMode easeInXMode, float shakeStrengthInX,
                        bool shakeInY, CameraShakeMode shakeInYMode, CameraEaseMode easeInYMode, float shakeStrengthInY,
                            float shakeTime, bool useUnscaledTime)
    {
        if (_isShaking)
        {
            return;
        }

        // SHAKE IN X
        _shakeInX = shakeInX;
        _shakeInXMode = shakeInXMode;
        _easeInXMode = easeInXMode;

        // An invalid strength returns after some fields are already set, so the X settings stay
        // changed though no shake runs.
        if (shakeInX && shakeStrengthInX <= 0)
        {
            Debug.LogError("[CameraShake] Tried to set Shake Strenght In X to an invalid value (" + shakeStrengthInX + ")");
            return;
        }
        _shakeStrengthInX = shakeStrengthInX;

        // SHAKE IN Y
        _shakeInY = shakeInY;
        _shakeInYMode = shakeInYMode;
        _easeInYMode = easeInYMode;

        if (shakeInY && shakeStrengthInY <= 0)
        {
            Debug.LogError("[CameraShake] Tried to set Shake Strenght In Y to an invalid value (" + shakeStrengthInY + ")");
            return;
        }
        _shakeStrengthInY = shakeStrengthInY;

        // SHAKE TIME
        if (shakeInX || shakeInY)
        {
            // Shake time must be positive because the per-frame progress and the angle rate both
            // divide by it.
            if (shakeTime <= 0)
            {
                Debug.LogError("[CameraShake] Tried to set Shake Time to an invalid value (" + shakeTime + ")");
                return;
            }
        }
        _shakeTime = shakeTime;

        _useUnscaledTime = useUnscaledTime;
        // Fields are set before calling Shake, which reads them.
        Shake();
    }

    #endregion

    /// <summary>
    /// Calculates an eased 1D value using an float ease method.
    /// </summary>
    /// <param name="start">Starting value.</param>
    /// <param name="end">Ending value.</param>
    /// <param name="value">Normalized progress value for the ease (0 to 1).</param>
    /// <param name="easeMode">The float ease method to be used.</param>
    /// <returns></returns>
    private float Ease(float start, float end, float value, CameraEaseMode easeMode)
    {
        switch (easeMode)
        {
        case CameraEaseMode.IN:
            return Mathf.Lerp(start, end, value);

        case CameraEaseMode.IN_QUAD:
            return Mathf.Lerp(start, end, value * value);

        case CameraEaseMode.IN_CUBIC:
            return Mathf.Lerp(start, end, value * value * value);

        case CameraEaseMode.OUT:
            // OUT modes begin at end and move to start, so the offset shrinks toward zero over the
            // shake.
            return Mathf.Lerp(end, start, value);

        case CameraEaseMode.OUT_CUBIC:
            return Mathf.Lerp(end, start, value * value * value);

        case CameraEaseMode.OUT_QUAD:
            return Mathf.Lerp(end, start, value * value);

        // Jumps from start toward end until halfway, then runs from near end back to start.
        case CameraEaseMode.IN_OUT:
            if (value < 0.5f)
            {
                return Mathf.Lerp(start, end, value);
            }
            else
            {
                return Mathf.Lerp(end, start, value);
            }

        default:
            // CONSTANT and other modes return the target each frame with no easing.
            return end;
        }
    }
}
