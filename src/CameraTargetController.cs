/*
 * Moves a camera-follow target along x so it tracks the midpoint between the leftmost and
 * rightmost players, with some look-ahead, and clamps it to adjustable left and right limits.
 * Initialize must run first: it picks the one-player configuration, sizes the camera, allocates
 * four player slots and reads players from the GameSession. Without a session, Update only copies
 * the transform. Each frame, GetPlayersMedianAndCheckLockers refreshes per-player positions,
 * directions and locking flags. Update then uses the accumulated median travel, with WiggleRoom
 * hysteresis, to pick a direction. IsMovementLocked decides whether the target may follow.
 * SetLimits, the lock setters and PauseProcessing change this state from outside, and the
 * coroutines ramp m_currentSpeed whenever the direction or the limits change.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Tuning for one player count, swapped in by Update when the number of active players changes.
/// WiggleRoom is the accumulated travel needed before the direction flips, LookAheadValue is the
/// lead offset, and ChangeDirectionSmoothSpeed scales how fast the speed ramps run.
/// </summary>
[System.Serializable]
public class CameraTargetConfiguration
{
    [SerializeField]
    public float LookAheadValue = 10.0f;
    [SerializeField]
    public float WiggleRoom = 20.0f;
    [SerializeField]
    public float MovementSpeed = 8.0f;
    [SerializeField]
    public float ChangeDirectionSmoothSpeed = 1.0f;
}

public class CameraTargetController : MonoBehaviour
{
    private enum MovementDirection
    {
        NONE,
        RIGHT,
        LEFT
    }

    /// <summary>
    /// Update selects these by active count: 1, 2 and 3 use their own entries, and any other count,
    /// zero included, uses the four-player entry.
    /// </summary>
    [SerializeField]
    [Header("Configurations for each number of players")]
    private CameraTargetConfiguration m_onePlayerConfiguration;
    [SerializeField]
    private CameraTargetConfiguration m_twoPlayerConfiguration;
    [SerializeField]
    private CameraTargetConfiguration m_threePlayerConfiguration;
    [SerializeField]
    private CameraTargetConfiguration m_fourPlayerConfiguration;
    private CameraTargetConfiguration m_currentConfiguration;

    [SerializeField]
    private bool m_floorToIntPosition;

    /// <summary>
    /// Starts true, so outside waves IsMovementLocked holds the target whenever the chosen
    /// direction is LEFT.
    /// </summary>
    private bool m_lockMovementToLeft = true;
    private bool m_lockMovementToRight = false;
    /// <summary>
    /// Recomputed every frame in GetPlayersMedianAndCheckLockers from how close each player's
    /// anchors are to the stage anchors.
    /// </summary>
    private bool m_playerLockingMoveToLeft = false;
    private bool m_playerLockingMoveToRight = false;
    /// <summary>
    /// Set while processing is paused, so the first resumed frame re-derives the direction from the
    /// sign of the median delta instead of trusting stale state.
    /// </summary>
    private bool m_wasLocked;

    public bool IgnoreProcessing { get; protected set; }

    private float m_currentSpeed;
    public float MovementSpeed
    {
        get { return m_currentSpeed; }
        // Negative values are clamped, so a setter given -3 stores 0.
        set { m_currentSpeed = Mathf.Max(0.0f, value); }
    }

    /// <summary>
    /// While true, IsMovementLocked ignores the two lock flags and only the player-anchor locks can
    /// stop the target.
    /// </summary>
    private bool m_inWave;
    private bool m_wasInWave;

    /// <summary>
    /// These are world x values for the camera edges. Update clamps the centre target to [left +
    /// half, right − half]; for example, with limits 0 and 2000 and a camera size of 320, the
    /// target stays between 160 and 1840.
    /// </summary>
    private float m_limitLeft;
    private float m_limitRight = 2000.0f;

    private float m_cameraSize;
    private float m_halfCameraSize;
    public float HalfCameraSize { get { return m_halfCameraSize; } }

    private Vector3 m_halfCamSizeVector;
    public Vector3 HalfCameraSizeVector { get { return m_halfCamSizeVector; } }

    private float m_targetX;
    private float m_playersMedian;
    /// <summary>
    /// Holds the accumulated sum of (last median − current median), so a positive value means net
    /// leftward travel. It is zeroed when travel continues in the direction already chosen.
    /// </summary>
    private float m_playersMedianDelta;
    private float m_playersMedianDeltaAbsolute;
    private float m_lastPlayersMedian;

    private bool m_playersMovingInDifferentDirections;

    private Vector3 m_cachedPosition;
    private Vector3 m_cameraPosition;

    // DEPENDENCIES AND REFERENCES
    private GameSession m_gameSession;
    private StageReferences m_stageReferences;
    private float m_stageAnchorUpperRightX;
    private float m_stageAnchorLowerLeftX;

    private PlayerSlot[] m_players;
    private int m_activePlayers;
    private int m_lastActivePlayers = -1;
    public PlayerSlot[] PlayerSlots { set { m_players = value; } }
    /// <summary>
    /// These arrays are indexed like m_players and hold each player's last ground x, accumulated
    /// travel and confirmed direction.
    /// </summary>
    private float[] m_playerX;
    private MovementDirection[] m_playerMoveDirection;
    private MovementDirection m_playerLastMoveDirection;
    private float[] m_playerDelta;
    private float m_lastX;

    private bool m_closeToLimits;
    private MovementDirection m_moveDirection;
    private MovementDirection m_lastMoveDirection;

    private float m_minPlayerX;
    private float m_maxPlayerX;

    private Coroutine m_speedCoroutine;

    #region INITIALIZING
    /// <summary>
    /// Must be called before Update does anything useful. Until it runs, m_gameSession is null and
    /// Update only mirrors the transform position.
    /// </summary>
    public void Initialize(float p_cameraSize, GameSession p_gameSession, StageReferences p_stageReferences)
    {
        m_currentConfiguration = m_onePlayerConfiguration;
        m_cameraSize = p_cameraSize;
        m_gameSession = p_gameSession;
        m_stageReferences = p_stageReferences;

        m_currentSpeed = m_currentConfiguration.MovementSpeed;

        // Prepare camera
        m_halfCameraSize = m_cameraSize / 2.0f;
        m_halfCamSizeVector = new Vector3(m_halfCameraSize, 0.0f, 0.0f);

        m_cachedPosition = transform.position;

        //Initial position
        m_targetX = m_cachedPosition.x;

        // Initialize players
        m_players = new PlayerSlot[4];
        m_playerX = new float[4];
        m_playerDelta = new float[4];
        m_playerMoveDirection = new MovementDirection[4];

        m_cachedPosition.x = m_targetX;

        transform.position = m_cachedPosition;
        m_cameraPosition = Camera.main.transform.position;

        // If there is no gamesession, continue with no targets
        if (m_gameSession != null)
        {
            // Otherwise, just get the references to the players
            for (int i = 0; i < 4; i++)
            {
                m_players[i] = m_gameSession.GetPlayer(i);
            }
        }
    }
    #endregion

    #region MOVEMENT
    /// <summary>
    /// Runs the per-frame steps in a fixed order: read the players, accumulate the delta, resolve
    /// the direction, restart the speed ramp, apply the lock and look-ahead, then clamp and write
    /// the x position.
    /// </summary>
    void Update()
    {
        if (m_gameSession == null)
        {
            m_cachedPosition = transform.position;
            return;
        }

        // While paused, the median and target are pinned to the current transform x and the player
        // deltas are cleared, so that resuming does not produce a jump built up from stale
        // positions.
        if (IgnoreProcessing)
        {
            //Empty movement
            m_lastMoveDirection = m_moveDirection = MovementDirection.NONE;
            m_playersMedianDelta = 0.0f;
            //Get last position if there is a processing-pause
            m_cachedPosition = transform.position;
            m_lastPlayersMedian = m_playersMedian = m_targetX = m_cachedPosition.x;

            //Clean players
            ResetPlayers();
            m_wasLocked = true;
            return;
        }

        m_closeToLimits = false;

        // Get data from last frame
        m_lastActivePlayers = m_activePlayers;
        m_lastPlayersMedian = m_playersMedian;
        m_lastMoveDirection = m_moveDirection;

        //Get distance from last time
        m_playersMedian = GetPlayersMedianAndCheckLockers();
        // For example, if the median goes from 30 to 35, the delta changes by −5; after four such
        // frames it reaches −20, which meets a WiggleRoom of 20.
        m_playersMedianDelta += m_lastPlayersMedian - m_playersMedian;
        m_playersMedianDeltaAbsolute = Mathf.Abs(m_playersMedianDelta);

        //If camera was locked, reset to player direction
        if (m_wasLocked)
        {
            m_wasLocked = false;
            if (m_playersMedianDelta > 0.0f)
            {
                m_moveDirection = MovementDirection.LEFT;
            }
            else
            {
                m_moveDirection = MovementDirection.RIGHT;
            }
            m_lastMoveDirection = m_moveDirection;
            m_lastPlayersMedian = m_playersMedian;
        }

        //Change configuration if number of players changes
        if (m_activePlayers != m_lastActivePlayers)
        {
            if (m_activePlayers == 1) m_currentConfiguration = m_onePlayerConfiguration;
            else if (m_activePlayers == 2) m_currentConfiguration = m_twoPlayerConfiguration;
            else if (m_activePlayers == 3) m_currentConfiguration = m_threePlayerConfiguration;
            else m_currentConfiguration = m_fourPlayerConfiguration;

            m_currentSpeed = m_currentConfiguration.MovementSpeed;
        }

        // Are we at the limits?
        m_closeToLimits = (m_stageAnchorUpperRightX - m_playersMedian <= m_currentConfiguration.WiggleRoom || m_playersMedian - m_stageAnchorLowerLeftX <= m_currentConfiguration.WiggleRoom);

        //Update moveDirection
        if (m_playersMedian > m_lastPlayersMedian)
        {
            if (m_lastMoveDirection != MovementDirection.RIGHT)
            {
                if (m_playersMedianDeltaAbsolute >= m_currentConfiguration.WiggleRoom || m_closeToLimits)
                {
                    m_moveDirection = MovementDirection.RIGHT;
                }
            }
            else
            {
                //Avoid "backwards"-movement in delta
                if (m_playersMedianDelta < 0.0f)
                {
                    m_playersMedianDelta = 0.0f;
                }
            }
        }
        else if (m_playersMedian < m_lastPlayersMedian)
        {
            if (m_lastMoveDirection != MovementDirection.LEFT)
            {
                if (m_playersMedianDeltaAbsolute >= m_currentConfiguration.WiggleRoom || m_closeToLimits)
                {
                    m_moveDirection = MovementDirection.LEFT;
                }
            }
            else
            {
                //Avoid "backwards"-movement in delta
                if (m_playersMedianDelta > 0.0f)
                {
                    m_playersMedianDelta = 0.0f;
                }
            }
        }

        // A confirmed flip restarts IncreaseSpeed from zero, and any ramp already running is
        // stopped first so two coroutines never write the speed at once.
        if (m_moveDirection != m_lastMoveDirection)
        {
            if (m_playersMedianDeltaAbsolute >= m_currentConfiguration.WiggleRoom || m_closeToLimits)
            {
                if (m_speedCoroutine != null)
                {
                    m_currentSpeed = m_currentConfiguration.MovementSpeed;
                    StopCoroutine(m_speedCoroutine);
                }
                m_speedCoroutine = StartCoroutine(IncreaseSpeed());
            }
        }

        //Only move forward if not locked
        if (!IsMovementLocked())
        {
            // Leftward travel that has not yet been confirmed as a direction (a delta above 0.01)
            // holds the target where it is.
            if (m_playersMedianDelta > 0.01f)
            {
                //Can't move
            }
            else
            {
                //Move
                m_targetX = m_playersMedian;

                // The look-ahead is applied only when all players share one direction and their
                // spread is under twice LookAheadValue, and only while the leading edge is more
                // than that distance from the stage anchor. With LookAheadValue 10 and direction
                // RIGHT, the target becomes median + 10.
                if (!m_playersMovingInDifferentDirections
                    && (m_maxPlayerX - m_minPlayerX) < 2.0f * m_currentConfiguration.LookAheadValue
                    )
                {
                    if (m_moveDirection == MovementDirection.LEFT
                        && m_maxPlayerX < m_stageAnchorUpperRightX - (2.0f * m_currentConfiguration.LookAheadValue)
                        )
                    {
                        m_targetX -= m_currentConfiguration.LookAheadValue;
                    }

                    if (m_moveDirection == MovementDirection.RIGHT
                        && m_minPlayerX > m_stageAnchorLowerLeftX + (2.0f * m_currentConfiguration.LookAheadValue)
                        )
                    {
                        m_targetX += m_currentConfiguration.LookAheadValue;
                    }
                }
            }
        }

        //Limit movement at maximum right position
        m_targetX = Mathf.Min(m_targetX, m_limitRight - m_halfCameraSize);
        m_targetX = Mathf.Max(m_targetX, m_limitLeft + m_halfCameraSize);

        // Truncating to whole units, for example 123.8 becomes 123 and −4.2 becomes −5.
        if (m_floorToIntPosition)
        {
            m_targetX = Mathf.FloorToInt(m_targetX);
        }

        //Move    
        m_cachedPosition.x = m_targetX;

        transform.position = m_cachedPosition;
    }

    /// <summary>
    /// Outside waves, the target is locked when it already sits more than LookAheadValue past the
    /// median on a locked side, or when the current direction is blocked by a limit lock or a
    /// player lock. Inside waves, only the player locks count. A direction of NONE is never locked.
    /// </summary>
    private bool IsMovementLocked()
    {
        if (!m_inWave)
        {
            if (m_playersMedian + m_currentConfiguration.LookAheadValue < m_targetX && m_lockMovementToLeft)
            {
                return true;
            }
            else if (m_playersMedian - m_currentConfiguration.LookAheadValue > m_targetX && m_lockMovementToRight)
            {
                return true;
            }
            if (m_moveDirection == MovementDirection.LEFT)
            {
                return m_lockMovementToLeft || m_playerLockingMoveToLeft;
            }
            else if (m_moveDirection == MovementDirection.RIGHT)
            {
                return m_lockMovementToRight || m_playerLockingMoveToRight;
            }
        }
        else
        {
            if (m_moveDirection == MovementDirection.LEFT)
            {
                return m_playerLockingMoveToLeft;
            }
            else if (m_moveDirection == MovementDirection.RIGHT)
            {
                return m_playerLockingMoveToRight;
            }
        }

        return false;
    }

    /// <summary>
    /// Converts the centred target into the camera's left-edge x; for example, a target of 500 with
    /// a half size of 160 gives 340. The other axes keep the main camera's position captured in
    /// Initialize.
    /// </summary>
    public Vector3 GetCameraPosition()
    {
        m_cameraPosition.x = m_cachedPosition.x - m_halfCameraSize;
        return m_cameraPosition;
    }
    #endregion

    #region PLAYERS
    /// <summary>
    /// Returns the midpoint of the minimum and maximum ground x of the active players. As side
    /// effects it sets the active count, the per-player directions, the locking flags and the flag
    /// for mixed directions. With no active players the min and max stay at their float extremes.
    /// </summary>
    private float GetPlayersMedianAndCheckLockers()
    {
        m_activePlayers = 0;
        m_playerLockingMoveToLeft = false;
        m_playerLockingMoveToRight = false;

        m_minPlayerX = float.MaxValue;
        m_maxPlayerX = float.MinValue;

        // The stage anchors are read every frame, so moving them takes effect on the next Update.
        m_stageAnchorLowerLeftX = m_stageReferences.anchor_lowerLeft.transform.position.x;
        m_stageAnchorUpperRightX = m_stageReferences.anchor_upperRight.transform.position.x;

        //Read players
        for (int i = 0; i < m_players.Length; i++)
        {
            if (m_players[i] != null && m_players[i].PlayerController != null)
            {
                m_activePlayers++;

                // PlayerX
                m_lastX = m_playerX[i];
                // The per-player delta accumulates just like the median delta; a positive value is
                // leftward.
                m_playerX[i] = m_players[i].PlayerController.GetGroundReference().x;

                // Get min and max player-x
                if (m_playerX[i] < m_minPlayerX)
                {
                    m_minPlayerX = m_playerX[i];
                }
                if (m_playerX[i] > m_maxPlayerX)
                {
                    m_maxPlayerX = m_playerX[i];
                }

                // configuration
                m_playerDelta[i] += m_lastX - m_playerX[i];


                // only move on if NOT captured or stunned!!!
                if (m_players[i].PlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.CAPTURED
                    || m_players[i].PlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN)
                {
                    // Captured or stunned players still count toward the min, the max and the
                    // median, but their direction is not updated and they cannot lock the camera.
                    continue;
                }

                m_playerLastMoveDirection = m_playerMoveDirection[i];

                // A player's own direction uses the same WiggleRoom hysteresis, except that
                // closeness here is measured against the camera limits rather than the stage
                // anchors.
                if (m_playerX[i] >= m_lastX)
                {
                    if (m_playerLastMoveDirection != MovementDirection.RIGHT)
                    {
                        if (Mathf.Abs(m_playerDelta[i]) >= m_currentConfiguration.WiggleRoom || m_limitRight - m_playerX[i] <= m_currentConfiguration.WiggleRoom)
                        {
                            m_playerMoveDirection[i] = MovementDirection.RIGHT;
                        }
                    }
                    else
                    {
                        //Avoid "backwards"-movement in delta
                        if (m_playerDelta[i] < 0.0f)
                        {
                            m_playerDelta[i] = 0.0f;
                        }
                    }
                }
                else if (m_playerX[i] < m_lastX)
                {
                    if (m_playerLastMoveDirection != MovementDirection.LEFT)
                    {
                        if (Mathf.Abs(m_playerDelta[i]) >= m_currentConfiguration.WiggleRoom || m_playerX[i] - m_limitLeft <= m_currentConfiguration.WiggleRoom)
                        {
                            m_playerMoveDirection[i] = MovementDirection.LEFT;
                        }
                    }
                    else
                    {
                        //Avoid "backwards"-movement at delta
                        if (m_playerDelta[i] > 0.0f)
                        {
                            m_playerDelta[i] = 0.0f;
                        }
                    }
                }

                m_playerLastMoveDirection = m_playerMoveDirection[i];

                // For locking the camera
                if (Mathf.Abs(m_stageAnchorUpperRightX - m_players[i].PlayerController.info_anchors.go_upperRightAnchor.transform.position.x) < 10.0f)
                {
                    m_playerLockingMoveToLeft = true;
                }
                else if (Mathf.Abs(m_stageAnchorLowerLeftX - m_players[i].PlayerController.info_anchors.go_lowerLeftAnchor.transform.position.x) < 10.0f)
                {
                    m_playerLockingMoveToRight = true;
                }
            }
        }

        // Each active player's direction is compared with m_playerLastMoveDirection, which still
        // holds the value from the last player that got past the captured/stunned check.
        m_playersMovingInDifferentDirections = false;
        for (int i = 0; i < m_playerMoveDirection.Length; i++)
        {
            if (m_players[i] != null && m_players[i].PlayerController != null)
            {
                if (m_playerMoveDirection[i] != m_playerLastMoveDirection)
                {
                    m_playersMovingInDifferentDirections = true;
                    break;
                }
            }
        }

        // For example, players at x 10 and 50 give 30, whatever positions any players between them
        // have.
        return (m_minPlayerX + m_maxPlayerX) / 2.0f;
    }

    /// <summary>
    /// Refreshes the stored x values, so that the first delta after resuming is measured from the
    /// current positions.
    /// </summary>
    private void ResetPlayers()
    {
        m_activePlayers = 0;
        m_playerLockingMoveToLeft = m_playerLockingMoveToRight = false;

        for (int i = 0; i < m_players.Length; i++)
        {
            if (m_players[i] != null && m_players[i].PlayerController != null)
            {
                m_activePlayers++;
                // PlayerX
                m_playerX[i] = m_players[i].PlayerController.GetGroundReference().x;
                // NukePlayerDelta
                m_playerDelta[i] = 0.0f;
                m_playerMoveDirection[i] = MovementDirection.NONE;
            }
        }
    }
    #endregion

    #region PUBLIC_METHODS
    public void PauseProcessing(bool p_pause)
    {
        IgnoreProcessing = p_pause;
    }

    public void SetLimitLeft(float p_limitLeft, bool p_inWave = false)
    {
        SetLimits(p_limitLeft, m_limitRight, p_inWave);
    }

    public void SetLimitRight(float p_limitRight, bool p_inWave = false)
    {
        SetLimits(m_limitLeft, p_limitRight, p_inWave);
    }

    /// <summary>
    /// A right limit below the left one is raised to equal it. Leaving a wave, or passing
    /// p_forceSmooth, restarts the speed ramp. Entering a wave near its border runs a slow-down,
    /// which then chains into a speed-up.
    /// </summary>
    public void SetLimits(float p_limitLeft, float p_limitRight, bool p_inWave = false, bool p_forceSmooth = false)
    {
        if (p_limitRight < p_limitLeft)
        {
            Debug.LogWarningFormat("[CameraTargetController] Tried to set a lower Right limit ({0}) than the Left limit ({1})! Using the left limit as both (camera locked).", p_limitRight, p_limitLeft);
            p_limitRight = p_limitLeft;
        }

        m_wasInWave = m_inWave;
        m_inWave = p_inWave;

        if (m_speedCoroutine != null)
        {
            m_currentSpeed = m_currentConfiguration.MovementSpeed;
            StopCoroutine(m_speedCoroutine);
        }

        if (m_wasInWave || p_forceSmooth)
        {
            m_speedCoroutine = StartCoroutine(IncreaseSpeed());
        }
        //Camera transition within wave
        else if (m_inWave)
        {
            //If the camera's position is near wave-borders, change speed fast
            if ((m_lockMovementToLeft &&
                (m_moveDirection == MovementDirection.RIGHT && p_limitRight - m_cachedPosition.x < m_halfCameraSize + 10.0f ||
                m_cachedPosition.x >= p_limitRight - m_halfCameraSize)) ||
                (m_lockMovementToRight &&
                m_moveDirection == MovementDirection.LEFT && m_cachedPosition.x - p_limitLeft < m_halfCameraSize + 10.0f ||
                m_cachedPosition.x <= p_limitLeft + m_halfCameraSize))
            {
                //Decrease speed to current positions
                m_speedCoroutine = StartCoroutine(DecreaseSpeed());
            }
        }

        // When the limits are closer together than half the camera size, the target snaps to the
        // left limit plus half the size if leftward movement is locked, and otherwise to the right
        // limit minus half the size.
        if (Mathf.Abs(p_limitLeft - p_limitRight) < m_halfCameraSize)
        {
            if (m_lockMovementToLeft)
            {
                m_targetX = p_limitLeft + m_halfCameraSize;
            }
            else
            {
                m_targetX = p_limitRight - m_halfCameraSize;
            }
        }

        m_limitLeft = p_limitLeft;
        m_limitRight = p_limitRight;
    }

    /// <summary>
    /// Ramps m_currentSpeed from 0 to MovementSpeed using unscaled real time, so it still advances
    /// when Time.timeScale is 0. A smooth speed of 1 takes about a second and 2 about half a
    /// second; with 0, the time never reaches 1 and the ramp runs until it is stopped.
    /// </summary>
    private IEnumerator IncreaseSpeed()
    {
        float time = 0.0f;
        float lastRealtime = Time.realtimeSinceStartup;
        m_currentSpeed = 0.0f;
        while (time < 1.0f)
        {
            //Get time since last iteration
            lastRealtime = Time.realtimeSinceStartup;
            //Wait for next iteration
            yield return null;
            //Increment with time passed and smoothness!
            time += (Time.realtimeSinceStartup - lastRealtime) * m_currentConfiguration.ChangeDirectionSmoothSpeed;
            m_currentSpeed = Mathf.Lerp(0.0f, m_currentConfiguration.MovementSpeed, time);
        }
        m_currentSpeed = m_currentConfiguration.MovementSpeed;
    }

    /// <summary>
    /// Ramps the speed from MovementSpeed down to 0 the same way, then starts IncreaseSpeed and
    /// stores its handle, so that a later StopCoroutine stops the chained ramp.
    /// </summary>
    private IEnumerator DecreaseSpeed()
    {
        float time = 0.0f;
        float lastRealtime = Time.realtimeSinceStartup;
        m_currentSpeed = m_currentConfiguration.MovementSpeed;
        while (time < 1.0f)
        {
            //Get time since last iteration
            lastRealtime = Time.realtimeSinceStartup;
            //Wait for next iteration
            yield return null;
            //Increment with time passed and smoothness!
            time += (Time.realtimeSinceStartup - lastRealtime) * m_currentConfiguration.ChangeDirectionSmoothSpeed;
            m_currentSpeed = Mathf.Lerp(m_currentConfiguration.MovementSpeed, 0.0f, time);
        }
        m_speedCoroutine = StartCoroutine(IncreaseSpeed());
    }

    /// <summary>
    /// These flags are only read by IsMovementLocked, and only while not in a wave.
    /// </summary>
    public void LockMovementToLeft(bool p_lock)
    {
        //Update immediately
        m_lockMovementToLeft = p_lock;
    }

    public void LockMovementToRight(bool p_lock)
    {
        //Update immediately
        m_lockMovementToRight = p_lock;
    }

    public bool IsMovingLeft()
    {
        return m_lockMovementToRight;
    }
    #endregion
}
