/*
 * Scrolls two pools of scenery pieces, background and foreground, along one axis between the Left
 * and Right transforms, and moves each piece that passes the trailing limit to the far end so the
 * strip repeats. Awake picks a speed and may call Setup. Setup normalizes the direction, clones
 * one-piece pools, measures each piece's length and lays the pieces end to end. While the loop is
 * started and not ended, LateUpdate calls Move each frame: TranslateObjects moves and recycles
 * pieces, and CheckVisibility shows or hides them. CutsceneEnded requests the end, EndMovingOut
 * performs it by setting Ended and stopping the MovingObstacles, and Interact resumes or restarts;
 * TranslateObjects, CheckIsEnding and DoRandomizePooling share the scratch fields m_currentPool
 * and m_currentLength, which are set only inside TranslateObjects.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ScenarioLoop : MonoBehaviour
{
    public delegate void LoopEvent();
    /// <summary>
    /// Raised at the end of Setup and each time a piece is recycled to the far side; subscribers
    /// receive no arguments.
    /// </summary>
    public event LoopEvent OnPoolObject;

    [Header("Settings")]
    public bool StartOnAwake = true;
    public bool PositionOnStart = true;
    [Space] public bool StartFillingByRight;
    [Space] public bool UseFixedLenghtForAll;
    /// <summary>
    /// When UseFixedLenghtForAll is set, every piece uses this length on every axis (Vector3.one *
    /// FixedLenght) instead of a length measured from renderer bounds.
    /// </summary>
    public float FixedLenght;
    /// <summary>
    /// Swaps a recycled piece with a random inactive one; Awake turns it off unless every piece
    /// uses the fixed length and lengths are not randomized.
    /// </summary>
    [Space] public bool RandomizePooling;
    public bool RandomizeXPosition = true;
    public bool RandomizeYPosition;
    [Space] public bool CanRandomizeLength;
    /// <summary>
    /// Percent chance that a recycle becomes a swap, compared against NextDouble scaled to 0–100.
    /// </summary>
    [Range(0f,100f)] public float RandomizePoolingChance = 20f;
    /// <summary>
    /// Added to a random factor in [0,1) when CanRandomizeLength is set; 0.5 gives factors from 0.5
    /// up to just under 1.5.
    /// </summary>
    [Range(0f,1f)] public float LengthRandomizationPercentage = 0.5f;
    [Space] public bool RandomizeRespawnTime;
    /// <summary>
    /// Bounds in seconds for the per-pool delay between recycles when RandomizeRespawnTime is set;
    /// GetRandomTimeToWait picks uniformly between them.
    /// </summary>
    public float MinTimeToRespawn;
    public float MaxTimeToRespawn = 1f;
    /// <summary>
    /// When set, Setup keeps the pieces at their scene positions instead of laying them end to end.
    /// </summary>
    [Space] public bool MoveAllTogeder;
    /// <summary>
    /// A recycled piece jumps to the opposite limit's coordinate instead of being shifted by the
    /// pool's total length.
    /// </summary>
    public bool MoveBackToSide;
    /// <summary>
    /// Decides which recycle threshold is offset by the piece's length: without this flag the left
    /// threshold is pushed one length past Left, and with it the right threshold is pulled in by
    /// one length.
    /// </summary>
    public bool GoBackOnSidetHit;
    /// <summary>
    /// When false, CheckVisibility measures from the piece position plus the first piece's length
    /// instead of from the position alone.
    /// </summary>
    public bool ShowBeforeEdge;
    /// <summary>
    /// Makes the limit comparisons test y and z as well as x.
    /// </summary>
    public bool CheckY = true;
    [Space] [Tooltip("Defina caso esta Action deva aguardar o cenário " +
                     "ser completamente montado, sem permitir espaçamentos entre o último objeto gerado e o Limite definido.")]
    public bool DelayedEnd;
    [Tooltip("Caso DelayedEnd esteja ativo, ativar esta opção fará a checagem pelas layers de Foreground ao invés das de Background.")] 
    public bool DelayedEndCheckForeground;
    /// <summary>
    /// With this set, CutsceneEnded tracks the piece nearest the main camera's middle-centre
    /// anchor, and CheckVisibility starts the final phase instead of ending at once.
    /// </summary>
    [Tooltip("Caso DelayedEnd esteja ativo, ativar esta opção fará com que o loop termine apenas após o último objeto instanciado terminar o loop.")]
    public bool EndWhenLastSpawnedPieceLooped;
    [Space] [Tooltip("Ativar esta opção fará com que o loop termine após o um objeto instanciado passar pela câmera.")]
    public bool EndAfterPieceCrossScreen;
    [Space] public GameObject[] BackgroundPool;
    
	public GameObject[] ForegroundPool;
	/// <summary>
	/// Per-pool countdowns in seconds; while a countdown is positive and no end is requested,
	/// pieces past the edge wait instead of recycling.
	/// </summary>
	private float m_waitToTranslateBackgroundObject;
	private float m_waitToTranslateForegroundObject;
	
	/// <summary>
	/// MovingObstacles cache indexed like the pools; entries are null for pieces without the
	/// component, and both arrays are null until Setup runs.
	/// </summary>
	private MovingObstacles[]   BackgroundMovingObstacles;
	private MovingObstacles[]   ForegroundMovingObstacles;

    [Space] public float Speed;
    public Vector3 DisplaceDirection;
    /// <summary>
    /// Mask built in Setup that zeroes the displacement axis and keeps the others; for direction
    /// (1,0,0) or (-1,0,0) it is (0,1,1).
    /// </summary>
    private Vector3 InvertedDisplaceDirection;
    /// <summary>
    /// Per-frame movement vector: DisplaceDirection normalized when ClampDisplace is on, otherwise
    /// at its raw magnitude, so a longer vector scrolls faster.
    /// </summary>
    private Vector3 nonClampedDisplaceDirection;
    [Space] public bool ClampDisplace = true;
    /// <summary>
    /// Floors every coordinate after each frame's move, snapping pieces to whole units.
    /// </summary>
    public bool FloorToIntPositions;
    [Header("Limits")]
    public Transform Left;
    public Transform Right;

    /// <summary>
    /// When false, pieces keep scrolling but are never recycled.
    /// </summary>
    public bool CanPool = true;
    /// <summary>
    /// During the final phase, hides pieces that lie beyond the tracked last piece on the fill
    /// side.
    /// </summary>
    [Space] public bool DisableOnEnd = true;

    /// <summary>
    /// When set, Awake overwrites Speed with the field for GameState.currentDifficulty; a
    /// difficulty not listed in the switch keeps Speed as it is.
    /// </summary>
    [Header("Difficulty Settings")]
    public bool  UseDifficultySettings;

    [Header("Easy")]
    public float Speed_easy;
    [Header("Normal")]
    public float Speed_normal;
    [Header("Hard")]
    public float Speed_hard;
    [Header("Elite")]
    public float Speed_elite;

    /// <summary>
    /// m_endMoving blocks recycling after EndMovingOut until Interact clears it.
    /// </summary>
    private bool m_ended,m_started,m_endMoving;
    /// <summary>
    /// Set once an end is requested with DelayedEnd; it disables respawn waits and random swaps.
    /// </summary>
    private bool m_wantToEnd;
    /// <summary>
    /// Set when the final phase begins; the loop stops as soon as the tracked piece meets its end
    /// condition.
    /// </summary>
    private bool m_isEnding;
    /// <summary>
    /// Tracked piece whose recycle or exit finishes the loop. It is set by CutsceneEnded, by the
    /// first recycle or first activation, or by a piece crossing the screen.
    /// </summary>
    private GameObject m_lastSpawnedObject;
    /// <summary>
    /// Index of the most recently recycled piece in each pool, set to Length - 1 by Setup;
    /// m_lastSpawnedIndex copies the index for the pool being translated.
    /// </summary>
    private int m_lastBackgroundSpawnedIndex;
    private int m_lastForegroundSpawnedIndex;
    private int m_lastSpawnedIndex;

    [SerializeField] [Space] private StageReferences m_stageReferences;

    public bool Ended { get { return m_ended; } }
    public bool Started { get { return m_started; } }

	/// <summary>
	/// Runs before Start, so Speed and the pooling flags are settled before Setup when StartOnAwake
	/// is on.
	/// </summary>
	void Awake()
	{
	
		if (this.UseDifficultySettings) {
			switch (GameState.currentDifficulty) {
			case GameState.Game_Difficulty.IZZY:
				this.Speed = Speed_easy;
				break;
			case GameState.Game_Difficulty.NORMAL:
				this.Speed = Speed_normal;
				break;
			case GameState.Game_Difficulty.HARD:
				this.Speed = Speed_hard;
				break;
			case GameState.Game_Difficulty.ELITE:
				this.Speed = Speed_elite;
				break;
			}
		}
		
		// Falls back to the first StageReferences in the scene; EndAfterPieceCrossScreen reads its
		// anchors.
		if (m_stageReferences == null) {
			m_stageReferences = FindObjectOfType<StageReferences>();
		}

        // Random swaps stay enabled only when every piece uses FixedLenght and lengths are not
        // randomized.
        if (!UseFixedLenghtForAll || CanRandomizeLength)
            RandomizePooling = false;

        m_photonView = GetComponent<PhotonView>();

        if (StartOnAwake)
            Setup();
	}

    /// <summary>
    /// Pause applies while the game is paused or a special is in action; LateUpdate checks it
    /// before its own state flags.
    /// </summary>
    bool CheckPause()
    {
        if (StageController.IsGamePaused || StageController.SpecialInAction)
            return true;
	
        return false;
    }

    /// <summary>
    /// Editor aid that draws vertical rays at both limits and a line between them.
    /// </summary>
    public void OnDrawGizmos()
    {
        if (Left == null || Right == null) return;

        Debug.DrawRay(Left.position, Vector3.up * 30.0f, Color.magenta);
        Debug.DrawRay(Right.position, Vector3.up * 30.0f, Color.magenta);
        Debug.DrawLine(Left.position, Right.position, Color.magenta);
    }

    List<GameObject> m_canScramble = new List<GameObject>();
    List<int> m_canScrambleIndexes = new List<int>();

    #region Loop Pooling
    Transform[] GetAllChilds(Transform obj)
    {
        return obj.GetComponentsInChildren<Transform>();
    }
    /// <summary>
    /// Returns one size per pool entry, in pool order, so TranslateObjects and CheckVisibility can
    /// index it like the pool.
    /// </summary>
    Vector3[] GetLengthFromPool(bool useForegroundPool = false)
    {
        GameObject[] pool = useForegroundPool ? ForegroundPool : BackgroundPool;
        Vector3[] lenght = new Vector3[pool.Length];
        System.Random rnd = new System.Random();

        for (int i = 0; i < pool.Length; ++i)
        {
            // The box starts as a zero-size point at the pivot and grows to cover every Renderer
            // below the piece, so the pivot always lies inside the measured length. A pivot at x 0
            // with a sprite spanning 1 to 5 gives size.x 5, not 4.
            Bounds bound = new Bounds(pool[i].transform.position, Vector3.zero);

            if (!UseFixedLenghtForAll)
            {
                Renderer[] rend = pool[i].transform.GetComponentsInChildren<Renderer>();
                Transform[] all = GetAllChilds(pool[i].transform);
                // Each child's renderers are gathered again together with their descendants;
                // encapsulating the same bounds twice leaves the box unchanged, so the result is
                // the union of all renderer bounds.
                for (int u = 0, t = all.Length; u < t; u++)
                {
                    Renderer[] r = all[u].transform.GetComponentsInChildren<Renderer>();

                    for (int n = 0, tn = r.Length; n < tn; n++)
                    {
                        bound.Encapsulate(r[n].bounds);
                    }
                }
                
                for (int k = 0, u = rend.Length; k < u; k++)
                {
                    bound.Encapsulate(rend[k].bounds);
                }

                lenght[i] = bound.size;
                // Applies the random factor to the size minus one unit per axis; with 0.5 and
                // size.x 5, x ends up from 2 to just under 6.
                if (CanRandomizeLength)
                    lenght[i] = ((float)rnd.NextDouble() + LengthRandomizationPercentage) * (bound.size - Vector3.one);
            }
            else
            {
                // Only x is used to lay pieces out, while the recycle shift uses the component
                // along DisplaceDirection.
                lenght[i] = Vector3.one * FixedLenght;
                if(CanRandomizeLength)
                    lenght[i] = ((float)rnd.NextDouble() + LengthRandomizationPercentage) * ((Vector3.one * FixedLenght));
            }
        }

        return lenght;
    }

	System.Random m_rnd;
	/// <summary>
	/// Must run before Move: it fills the obstacle caches, length arrays and spawn indexes that
	/// TranslateObjects and CheckVisibility index into, and it sets m_started.
	/// </summary>
	void Setup()
    {
        // nonClampedDisplaceDirection is taken before normalizing, so an unclamped direction keeps
        // its magnitude as a speed factor.
        nonClampedDisplaceDirection = ClampDisplace ? DisplaceDirection.normalized : DisplaceDirection;

        DisplaceDirection.Normalize();
        // A positive sum negates the direction and adds one, and a negative sum just adds one;
        // either way the moving axis becomes 0 and the others become 1, so (1,0,0) and (-1,0,0)
        // both give (0,1,1).
        InvertedDisplaceDirection = DisplaceFloat() > 0f ? (DisplaceDirection * -1f) + Vector3.one : (DisplaceDirection + Vector3.one) * 1f;

        ForegroundMovingObstacles = new MovingObstacles[ForegroundPool.Length];
        BackgroundMovingObstacles = new MovingObstacles[BackgroundPool.Length];

        for (int i = 0, t = BackgroundPool.Length; i < t; i++)
        {
            BackgroundMovingObstacles[i] = BackgroundPool[i].GetComponent<MovingObstacles>();
        }

        for (int i = 0, t = ForegroundPool.Length; i < t; i++)
        {
            ForegroundMovingObstacles[i] = ForegroundPool[i].GetComponent<MovingObstacles>();
        }

        // A single-piece pool gets a clone under the same parent and at the same position as its
        // second entry. Later Setup calls see two entries and do not clone again.
        if (ForegroundPool.Length == 1)
        {
            GameObject dup = Instantiate<GameObject>(ForegroundPool[0]);
            dup.transform.parent = ForegroundPool[0].transform.parent;
            dup.transform.position = ForegroundPool[0].transform.position;

            GameObject[] newForegroundPool = new GameObject[]{ ForegroundPool[0], dup };
            ForegroundPool = newForegroundPool;
            ForegroundMovingObstacles = new MovingObstacles[]{ ForegroundMovingObstacles[0], dup.GetComponent<MovingObstacles>() };
        }

        if (BackgroundPool.Length == 1)
        {
            GameObject dup = Instantiate<GameObject>(BackgroundPool[0]);

            dup.transform.parent = BackgroundPool[0].transform.parent;
            dup.transform.position = BackgroundPool[0].transform.position;

            GameObject[] newBackgroundPool = new GameObject[]{ BackgroundPool[0], dup };
            BackgroundPool = newBackgroundPool;
            BackgroundMovingObstacles = new MovingObstacles[]{ BackgroundMovingObstacles[0], dup.GetComponent<MovingObstacles>() };
        }

        // Lengths are measured after the clone is added, so each array matches its final pool
        // size; an empty pool leaves its array unset, and Move skips empty pools.
        if (ForegroundPool.Length != 0)
            m_foregroundLength = GetLengthFromPool(true);

        if (BackgroundPool.Length != 0)
            m_backgroundLength = GetLengthFromPool(false);

        m_wantToEnd = false;
        m_isEnding = false;
        m_lastSpawnedObject = null;

        m_waitToTranslateBackgroundObject = 0f;
        m_waitToTranslateForegroundObject = 0f;

        // Initial waits are random too, so the first recycle in each pool is also delayed.
        if(RandomizeRespawnTime)
        {
            m_waitToTranslateBackgroundObject = GetRandomTimeToWait();
            m_waitToTranslateForegroundObject = GetRandomTimeToWait();
        }

        // Treats the last piece of each pool as the most recently placed one.
        m_lastBackgroundSpawnedIndex = BackgroundPool.Length - 1;
        m_lastForegroundSpawnedIndex = ForegroundPool.Length - 1;

        // Starts at once with the scene layout and without positioning any piece.
        if (MoveAllTogeder)
        {
            #region Tomorrow Addition
            if (OnPoolObject != null)
                OnPoolObject();
            #endregion
            m_started = true;
            return;
        }
	
        // Lays the pieces end to end along x, starting from the chosen limit.
        if (PositionOnStart)
        {
            for (int i = 0; i < BackgroundPool.Length; i++)
            {
                m_cachedPosition = BackgroundPool[i].transform.position;
                // Keeps the off-axis coordinates and puts the axis coordinate at the limit.
                // Scaling by DisplaceDirection * DisplaceFloat() gives a factor of +1 on the axis
                // for either sign, so Left.x is used for both (1,0,0) and (-1,0,0).
                if (!StartFillingByRight)
                    m_cachedPosition = Vector3.Scale(m_cachedPosition, InvertedDisplaceDirection) + Vector3.Scale(Left.position, DisplaceDirection * DisplaceFloat());
                else
                    m_cachedPosition = Vector3.Scale(m_cachedPosition, InvertedDisplaceDirection) + Vector3.Scale(Right.position, DisplaceDirection * DisplaceFloat());

                m_length = 0f;

                // Offset is the sum of the x lengths of all earlier pieces; lengths 4, 6 and 5
                // from Left.x -10 with direction (1,0,0) place the pieces at -10, -6 and 0.
                for (int j = 0; j < i; j++)
                {
                    m_length += m_backgroundLength[j].x;
                }

                m_cachedPosition.x += DisplaceDirection.x * m_length;

                BackgroundPool[i].transform.position = m_cachedPosition;
            }

            // Same layout for the foreground pool, using its own lengths.
            for (int i = 0; i < ForegroundPool.Length; i++)
            {
                m_cachedPosition = ForegroundPool[i].transform.position;
                
                if (!StartFillingByRight)
                    m_cachedPosition = Vector3.Scale(m_cachedPosition, InvertedDisplaceDirection) + Vector3.Scale(Left.position, DisplaceDirection * DisplaceFloat());
                else
                    m_cachedPosition = Vector3.Scale(m_cachedPosition, InvertedDisplaceDirection) + Vector3.Scale(Right.position, DisplaceDirection * DisplaceFloat());


                m_length = 0f;

                for (int j = 0; j < i; j++)
                {
                    m_length += m_foregroundLength[j].x;
                }

                m_cachedPosition.x += DisplaceDirection.x * m_length;

                ForegroundPool[i].transform.position = m_cachedPosition;
            }
        }

        #region Tomorrow Addition
        if (OnPoolObject != null)
            OnPoolObject();
        #endregion

        m_started = true;
    }

    #endregion

    /// <summary>
    /// Uniform in [MinTimeToRespawn, MaxTimeToRespawn); the defaults 0 and 1 give waits under one
    /// second. The generator is created on first use and shared with DoRandomizePooling.
    /// </summary>
    float GetRandomTimeToWait()
    {
        if (m_rnd == null)
            m_rnd = new System.Random();

        return MinTimeToRespawn + (float)m_rnd.NextDouble() * (MaxTimeToRespawn - MinTimeToRespawn);
    }

    /// <summary>
    /// Repeated calls after a request or after the end do nothing. Without DelayedEnd the loop
    /// stops at once; with it the loop keeps running, and TranslateObjects or CheckVisibility
    /// finish it later.
    /// </summary>
    public void CutsceneEnded()
    {
        if (m_wantToEnd || m_ended)
            return;
		
        if (DelayedEnd)
        {
            m_wantToEnd = true;

            if (EndWhenLastSpawnedPieceLooped)
            { 
                // Reads the StageReferences on the main camera, not m_stageReferences; the pool
                // piece whose x is nearest its middle-centre anchor becomes the tracked piece.
                StageReferences stageReferences = Camera.main.GetComponent<StageReferences>();

                float pivot = stageReferences.anchor_middleCenter.transform.position.x;

                GameObject[] pool = DelayedEndCheckForeground ? ForegroundPool : BackgroundPool;

                float closedDist = float.MaxValue;
                float distance = 0f;
                int index = 0;
                for (int i = 0; i < pool.Length; i++)
                {
                    distance = Math.Abs(pool[i].transform.position.x - pivot);

                    if(distance < closedDist)
                    {
                        closedDist = distance;
                        index = i;
                    }
                }

                m_lastSpawnedObject = pool[index];
            }
        }
        else
        {
            m_ended = true;
            SetRunningToMovingObstacles(false);
        }
    }

    /// <summary>
    /// After an end, clears the end flags and resumes from the current positions. Otherwise it runs
    /// Setup, which re-lays the pieces when PositionOnStart is set. In both cases the obstacles are
    /// set running.
    /// </summary>
    public void Interact()
    {
        if (m_ended) 
        { 
            m_ended = false; 
            m_wantToEnd = false; 
            m_isEnding = false; 
            m_lastSpawnedObject = null;
            m_endMoving = false;
            this._isPaused = false;
        }
        else
        {
            Setup();
        }
        
        SetRunningToMovingObstacles(true);
    }

    /// <summary>
    /// Final stop: LateUpdate no longer moves pieces, and m_endMoving blocks recycling until
    /// Interact clears it.
    /// </summary>
    public void EndMovingOut()
    {
        m_ended = true;
        m_endMoving = true;
        SetRunningToMovingObstacles(false);
    }

    /// <summary>
    /// True when any tested axis of position is below the limit; with CheckY off only x counts.
    /// TranslateObjects passes vectors scaled by DisplaceDirection, so for (1,0,0) the y and z
    /// values are 0 on both sides and cannot trigger.
    /// </summary>
    public bool CompareVectorMinimum(Vector3 position, Vector3 left)
    {
        if (CheckY)
            return position.x < left.x || position.y < left.y || position.z < left.z;
        return position.x < left.x;
    }

    /// <summary>
    /// Greater-than counterpart of CompareVectorMinimum; TranslateObjects negates both arguments to
    /// test a falling value against a lower limit.
    /// </summary>
    public bool CompareVectorMaximum(Vector3 position, Vector3 right)
    {
        if (CheckY)
            return position.x > right.x || position.y > right.y || position.z > right.z;
        return position.x > right.x;
    }

    PhotonView m_photonView;

    #region Update

    /// <summary>
    /// Extra pause flag checked in LateUpdate; within this class only Interact clears it.
    /// </summary>
    protected bool _isPaused = false;
    
    /// <summary>
    /// Movement runs in LateUpdate, after every Update of the frame.
    /// </summary>
    void LateUpdate()
    {
        if ( CheckPause()) return;

		if (m_ended || !m_started || _isPaused)
            return;

        Move();
    }

    /// <summary>
    /// Both pools are moved before visibility is checked, so CheckVisibility sees the positions
    /// just written; each pool passes its first length as the edge offset.
    /// </summary>
    void Move()
    {
		if (ForegroundPool.Length != 0)
            TranslateObjects(true);

        if (BackgroundPool.Length != 0)
            TranslateObjects();

		if (ForegroundPool.Length != 0)
            CheckVisibility(!ShowBeforeEdge, m_foregroundLength[0], true);

        if (BackgroundPool.Length != 0)
            CheckVisibility(!ShowBeforeEdge, m_backgroundLength[0]);
    }

    /// <summary>
    /// The sign of this sum selects the recycle branch and the mask in Setup; for a normalized
    /// single-axis direction it is +1 or -1.
    /// </summary>
    float DisplaceFloat()
    {
        return (DisplaceDirection.x + DisplaceDirection.y + DisplaceDirection.z);
    }

    // Direita para Esquerda = Values Menores -> Values Maiores
    // Esquerda para Direita = Values Maiores -> Values Menores
    Vector3[]   m_foregroundLength;
    Vector3[]   m_backgroundLength;

    /// <summary>
    /// Scratch values that Setup, TranslateObjects and CheckVisibility overwrite before each use;
    /// they carry no meaning between calls.
    /// </summary>
    Vector3     m_left;
    Vector3     m_right;
    Vector3     m_cachedPosition;
    Vector3     m_background;
    Vector3     m_leftCorner;
    Vector3     m_rightCorner;
    float       m_length;
    /// <summary>
    /// Pool and lengths of the layer TranslateObjects is handling; CheckIsEnding and
    /// DoRandomizePooling read them, so those methods only work when called from inside that loop.
    /// </summary>
    GameObject[] m_currentPool;
    Vector3[]   m_currentLength;
    /// <summary>
    /// Allows at most one random swap per TranslateObjects call.
    /// </summary>
    bool        m_didRandomizeThisStep;
    bool        m_wasActive;

    /// <summary>
    /// Moves each piece of one pool by -Speed per second along nonClampedDisplaceDirection and
    /// recycles any piece that has passed the trailing limit. A skipped recycle uses continue,
    /// which also skips writing the position back, so that piece does not move this frame.
    /// </summary>
    void TranslateObjects(bool isForegroundPool = false)
    {
        m_currentPool = isForegroundPool ? ForegroundPool : BackgroundPool;
        m_currentLength = isForegroundPool ? m_foregroundLength : m_backgroundLength;

        m_lastSpawnedIndex = isForegroundPool ? m_lastForegroundSpawnedIndex : m_lastBackgroundSpawnedIndex;

        m_didRandomizeThisStep = false;

        if (RandomizeRespawnTime)
        {
            if(isForegroundPool)
                m_waitToTranslateForegroundObject -= Time.deltaTime;
            else
                m_waitToTranslateBackgroundObject -= Time.deltaTime;
        }

        // The limits are projected onto the displacement axis, the same way each piece's position
        // is projected below.
        m_left = Vector3.Scale(Left.position, DisplaceDirection);
        m_right = Vector3.Scale(Right.position, DisplaceDirection);

        for (int i = 0, t = m_currentPool.Length; i < t; i++)
        {
            m_cachedPosition = m_currentPool[i].transform.position;

            m_cachedPosition += nonClampedDisplaceDirection * Time.deltaTime * -Speed; // Translate Objects

            m_background = Vector3.Scale(m_cachedPosition, DisplaceDirection);

            // With direction (1,0,0), Left.x -10 and length 4: without GoBackOnSidetHit a piece
            // recycles once x drops below -14, a full length past Left; with it, once x drops
            // below -10.
            m_leftCorner = GoBackOnSidetHit ? m_left : (m_left) - Vector3.Scale(m_currentLength[i], DisplaceDirection);
            m_rightCorner = !GoBackOnSidetHit ? m_right : m_right - Vector3.Scale(m_currentLength[i], DisplaceDirection);

            // With EndAfterPieceCrossScreen, any piece fully past the stage anchor on its exit
            // side starts the final phase and becomes the tracked piece, with the highest matching
            // index winning; without stage references the final phase starts at once.
            if (m_wantToEnd && EndAfterPieceCrossScreen)
            {
                if (m_stageReferences == null)
                {
                    m_isEnding = true;
                    Debug.LogWarning("[ScenarioLoop] StageReferences null!");
                }
                else if (StartFillingByRight)
                {
                    if (m_cachedPosition.x + m_currentLength[i].x < m_stageReferences.anchor_lowerLeft.transform.position.x)
                    {
                        m_isEnding = true;
                        m_lastSpawnedObject = m_currentPool[i];
                    }
                }
                else
                {
                    if (m_cachedPosition.x > m_stageReferences.anchor_upperRight.transform.position.x)
                    {
                        m_isEnding = true;
                        m_lastSpawnedObject = m_currentPool[i];
                    }
                }
            }

            // Positive direction: pieces move toward lower values and recycle when they fall below
            // the left threshold.
            if (CanPool && DisplaceFloat() > 0f && CompareVectorMinimum(m_background, m_leftCorner) && !m_endMoving)
            {
                // A pending wait or a successful swap skips the rest of the loop body for this
                // piece; after a swap, the piece recorded as last spawned is also held back for
                // the rest of this call.
                if (CheckMustWaitToRespawn(isForegroundPool))
                    continue;
                if(!m_didRandomizeThisStep)
                {
                    m_didRandomizeThisStep = DoRandomizePooling(i, isForegroundPool);
                    if (m_didRandomizeThisStep)
                        continue;
                }else if(m_lastSpawnedIndex == i)
                    continue;

                // Puts the axis coordinate at Right and keeps the other coordinates.
                if (MoveBackToSide)
                    m_cachedPosition = Vector3.Scale(m_cachedPosition, InvertedDisplaceDirection)
                                     + Vector3.Scale(Right.position, DisplaceDirection);
                else
                {
                    // Otherwise shifts the piece forward by the total of all piece lengths along
                    // the axis; with lengths 4, 6 and 5, a piece at -14.1 moves to 0.9.
                    m_length = 0f;

                    for (int j = 0, t2 = m_currentLength.Length; j < t2; j++)
                    {
                        m_length += Vector3.Scale(m_currentLength[j], DisplaceDirection).magnitude;
                    }

                    m_cachedPosition += Vector3.Scale(Vector3.one, DisplaceDirection) * m_length;

                    if(m_lastSpawnedIndex > i)
                        m_cachedPosition += nonClampedDisplaceDirection * Time.deltaTime * -Speed; // Translate Objects
                }

                // A new wait starts after each recycle, and CheckIsEnding stops the loop if this
                // was the tracked piece in the final phase.
                RandomizeSpawnTime(isForegroundPool);
                    
                CheckIsEnding(i);

                // Records this piece as the latest recycled one for its pool.
                if (isForegroundPool)
                    m_lastForegroundSpawnedIndex = i;
                else
                    m_lastBackgroundSpawnedIndex = i;

                #region Tomorrow Addition
                if (OnPoolObject != null)
                    OnPoolObject();
                #endregion
            }
            else if (CanPool && DisplaceFloat() < 0f && CompareVectorMaximum(m_background * -1f, m_rightCorner * -1f) && !m_endMoving)
            {
                // Negative direction: both sides are negated, so the test is true when the
                // projected value falls below the right threshold, which happens as pieces move
                // toward higher values.
                if (CheckMustWaitToRespawn(isForegroundPool))
                    continue;
                if (!m_didRandomizeThisStep)
                {
                    m_didRandomizeThisStep = DoRandomizePooling(i, isForegroundPool);
                    if (m_didRandomizeThisStep)
                        continue;
                }
                else if (m_lastSpawnedIndex == i)
                    continue;

                // Puts the axis coordinate at Left; scaling by the negated direction gives +1 on
                // the axis.
                if (MoveBackToSide)
                    m_cachedPosition = Vector3.Scale(m_cachedPosition, InvertedDisplaceDirection)
                                     + Vector3.Scale(Left.position, DisplaceDirection * -1f);
                else
                {
                    // Here m_length sums negative magnitudes and is then subtracted, so with
                    // direction (-1,0,0) and lengths 4, 6 and 5 the piece moves back 15 units
                    // toward lower x.
                    m_length = 0f;

                    for (int j = 0, t2 = m_currentLength.Length; j < t2; j++)
                    {
                        m_length -= Vector3.Scale(m_currentLength[j], DisplaceDirection).magnitude;
                    }

                    m_cachedPosition -= Vector3.Scale(Vector3.one, DisplaceDirection) * m_length;

                    if (m_lastSpawnedIndex > i)
                        m_cachedPosition += nonClampedDisplaceDirection * Time.deltaTime * -Speed; // Translate Objects
                }
                
                RandomizeSpawnTime(isForegroundPool);

                CheckIsEnding(i);

                if (isForegroundPool)
                    m_lastForegroundSpawnedIndex = i;
                else
                    m_lastBackgroundSpawnedIndex = i;

                #region Tomorrow Addition
                if (OnPoolObject != null)
                    OnPoolObject();
                #endregion
            }

            // Flooring happens after recycling, so the stored position is always whole.
            if (FloorToIntPositions)
            {
                m_cachedPosition.x = Mathf.FloorToInt(m_cachedPosition.x);
                m_cachedPosition.y = Mathf.FloorToInt(m_cachedPosition.y);
                m_cachedPosition.z = Mathf.FloorToInt(m_cachedPosition.z);
            }

            m_currentPool[i].transform.position = m_cachedPosition;
        }
    }

    /// <summary>
    /// Respawn waits are ignored once an end is requested or under way, so recycling then happens
    /// immediately.
    /// </summary>
    bool CheckMustWaitToRespawn(bool isForegroundPool)
    {
        if (m_isEnding || m_wantToEnd)
            return false;

        if(RandomizeRespawnTime)
        {
            if (isForegroundPool)
            {
                if (m_waitToTranslateForegroundObject > 0f)
                    return true;
            }
            else
            {
                if (m_waitToTranslateBackgroundObject > 0f)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Draws the next wait for the pool that just recycled; does nothing while ending.
    /// </summary>
    void RandomizeSpawnTime(bool isForegroundPool)
    {
        if (m_isEnding || m_wantToEnd)
            return;

        if (RandomizeRespawnTime)
        {
            if (isForegroundPool)
                m_waitToTranslateForegroundObject = GetRandomTimeToWait();
            else
                m_waitToTranslateBackgroundObject = GetRandomTimeToWait();
        } 
    }

    /// <summary>
    /// Candidates are the inactive pieces other than the one at the edge. A swap needs at least two
    /// candidates and a successful percentage roll, and returns true only when positions were
    /// exchanged, in which case the caller skips the normal recycle.
    /// </summary>
    bool DoRandomizePooling(int index, bool isForegroundPool)
    {
        if (m_isEnding || m_wantToEnd)
            return false;

        if (RandomizePooling)
        {
            if (m_rnd == null)
                m_rnd = new System.Random();

            int c = 0;

            m_canScramble.Clear();
            m_canScrambleIndexes.Clear();

            for (c = 0; c < m_currentPool.Length; c++)
            {
                if (!m_currentPool[c].activeSelf && c != index)
                {
                    m_canScramble.Add(m_currentPool[c]);
                    m_canScrambleIndexes.Add(c);
                }
            }

            // NextDouble is in [0,1), so it is scaled to [0,100) to match RandomizePoolingChance,
            // which is a percentage.
            if (m_rnd.NextDouble() * 100.0 < RandomizePoolingChance && m_canScramble.Count > 1)
            {
                // UnityEngine.Random picks the candidate, while m_rnd drives the chance roll.
                int randIndex = UnityEngine.Random.Range(0, m_canScramble.Count);

                // Both positions come from the transforms, so the edge piece uses its position
                // from before this frame's step.
                Vector3 randIndexPosition = m_currentPool[m_canScrambleIndexes[randIndex]].transform.position;
                Vector3 oldIndexPosition = m_currentPool[index].transform.position;

                ChangeObjectPositions(
                    oldIndex: m_canScrambleIndexes[randIndex],
                    newIndex: index,
                    oldIndexPosition: randIndexPosition,
                    newIndexPosition: oldIndexPosition,
                    isForegroundPool: isForegroundPool
                    );

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Exchanges x only, y only, or the whole position, depending on RandomizeXPosition and
    /// RandomizeYPosition. With x only, a candidate at (20,3) and an edge piece at (-14,0) end at
    /// (-14,3) and (20,0). If the candidate was the last recycled piece, that role moves to the
    /// edge piece's index.
    /// </summary>
    void ChangeObjectPositions(int oldIndex, int newIndex, Vector3 oldIndexPosition, Vector3 newIndexPosition, bool isForegroundPool)
    {
        GameObject[] pool = isForegroundPool ? ForegroundPool : BackgroundPool;
        Vector3 oldIndexPos;
        float xPos;
        
        if (RandomizeXPosition && !RandomizeYPosition)
        {
            xPos = oldIndexPosition.x;
            oldIndexPosition.x = newIndexPosition.x;
            newIndexPosition.x = xPos;
        }
        else if (!RandomizeXPosition && RandomizeYPosition)
        {
            xPos = oldIndexPosition.y;
            oldIndexPosition.y = newIndexPosition.y;
            newIndexPosition.y = xPos;
        }
        else
        {
            oldIndexPos = oldIndexPosition;
            oldIndexPosition = newIndexPosition;
            newIndexPosition = oldIndexPos;
        }

        pool[oldIndex].transform.position = oldIndexPosition;
        pool[newIndex].transform.position = newIndexPosition;

        if(pool == ForegroundPool)
        {
            if (m_lastForegroundSpawnedIndex == oldIndex)
                m_lastForegroundSpawnedIndex = newIndex;
        }
        else
            if (m_lastBackgroundSpawnedIndex == oldIndex)
            m_lastBackgroundSpawnedIndex = newIndex;
    }

    /// <summary>
    /// In the final phase, recycling the tracked piece ends the loop; before any piece is tracked,
    /// the recycled piece becomes the tracked one.
    /// </summary>
    void CheckIsEnding(int index)
    {
        if (m_isEnding && m_lastSpawnedObject == m_currentPool[index])
        {
            EndMovingOut();
        }
        else if (m_lastSpawnedObject == null)
        {
            m_lastSpawnedObject = m_currentPool[index];
        }
    }

    /// <summary>
    /// Measures from the piece position alone, without the length offset.
    /// </summary>
    void CheckVisibility(Vector3 lenght, bool useForegroundLayer = false)
    {
        CheckVisibility(false, lenght, useForegroundLayer);
    }

    /// <summary>
    /// The piece position is projected onto DisplaceDirection, but it is compared with
    /// Right.position and Left.position as they are.
    /// </summary>
    void CheckVisibility(bool usePivotLeft, Vector3 lenght, bool useForegroundLayer = false)
    {
        GameObject[] pool = useForegroundLayer ? ForegroundPool : BackgroundPool;
        MovingObstacles[] movingObstaclesPool = useForegroundLayer ? ForegroundMovingObstacles : BackgroundMovingObstacles;

        m_left = Vector3.Scale(Left.position, DisplaceDirection);
        m_right = Vector3.Scale(Right.position, DisplaceDirection);

        for (int i = 0, t = pool.Length; i < t; i++)
        {
            m_wasActive = pool[i].activeSelf;
            m_cachedPosition = Vector3.Scale(pool[i].transform.position + (usePivotLeft ? lenght : Vector3.zero), DisplaceDirection);

            // Pieces past Right are hidden when filling from the left. During the final phase they
            // keep their state, except that the tracked piece reaching this side ends the loop.
            if (CompareVectorMaximum(m_cachedPosition, Right.position) && !StartFillingByRight)
            {
                if (!m_isEnding)
                {
                    pool[i].SetActive(false);

                    // With a leftward direction and a delayed end checked on this layer: if
                    // EndWhenLastSpawnedPieceLooped is off, hiding a piece that was already
                    // inactive ends the loop at once; if it is on, hiding a piece that was visible
                    // starts the final phase.
                    if (DisplaceDirection.x < 0f && m_wantToEnd && !EndAfterPieceCrossScreen && (useForegroundLayer == DelayedEndCheckForeground) && (EndWhenLastSpawnedPieceLooped == m_wasActive))
                    {
                        if (!EndWhenLastSpawnedPieceLooped)
                            EndMovingOut();
                        else
                            m_isEnding = true;
                    }
                }
                else
                {
                    if (m_lastSpawnedObject == pool[i])
                    {
                        EndMovingOut();
                    }
                }
            }
            else if (movingObstaclesPool[i] != null && !movingObstaclesPool[i].IsRunning)
            {
                // A piece whose MovingObstacles is stopped keeps its current active state.
                if (!m_isEnding)
                {
                    pool[i].SetActive(pool[i].activeSelf);
                }
            }else if (!m_isEnding)
            {
                // Every other piece is shown; the first one that becomes visible while nothing is
                // tracked becomes the tracked piece.
                pool[i].SetActive(true);

                if(!m_wasActive && m_lastSpawnedObject ==  null)
                {
                    m_lastSpawnedObject = pool[i];
                }

                // Same rule as on the right side but for any direction: the piece's previous
                // active state must match EndWhenLastSpawnedPieceLooped.
                if (m_wantToEnd && !EndAfterPieceCrossScreen && (useForegroundLayer == DelayedEndCheckForeground) && (EndWhenLastSpawnedPieceLooped == m_wasActive))
                {
                    if (!EndWhenLastSpawnedPieceLooped)
                        EndMovingOut();
                    else
                        m_isEnding = true;
                }
            }
            else
            {
                // Final phase: the tracked piece ends the loop once it is below Left when filling
                // from the right. With DisableOnEnd, pieces beyond it on the fill side are hidden,
                // so nothing appears after it.
                if (m_lastSpawnedObject == pool[i])
                {
                    if (CompareVectorMinimum(m_cachedPosition, Left.position) && StartFillingByRight)
                    {
                        EndMovingOut();
                    }
                }
                else if(DisableOnEnd)
                {
                    if (StartFillingByRight && (pool[i].transform.position.x > m_lastSpawnedObject.transform.position.x)
                     || (!StartFillingByRight && (pool[i].transform.position.x < m_lastSpawnedObject.transform.position.x)))
                    {
                        pool[i].SetActive(false);
                    }
                }
            
            }
        }
    }

    /// <summary>
    /// The arrays are null before Setup, and entries are null for pieces without MovingObstacles,
    /// which is why both checks are needed.
    /// </summary>
    public void SetRunningToMovingObstacles(bool isRunning)
    {
        if (BackgroundMovingObstacles != null)
        { 
            for (int k = 0, t = BackgroundMovingObstacles.Length; k < t; k++)
            {
                if (BackgroundMovingObstacles[k] != null)
                {
                    BackgroundMovingObstacles[k].IsRunning = isRunning;
                }
            }
        }

        if (ForegroundMovingObstacles != null)
        {
            for (int k = 0, t = ForegroundMovingObstacles.Length; k < t; k++)
            {
                if (ForegroundMovingObstacles[k] != null)
                {
                    ForegroundMovingObstacles[k].IsRunning = isRunning;
                }
            }
        }
    }
    #endregion
}
