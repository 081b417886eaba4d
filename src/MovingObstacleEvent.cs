/*
 * Runs a timed stream of obstacles that enter at one limit transform, travel in a fixed direction
 * and are pooled after passing the other limit. Initialize is reached from Start when
 * m_startOnAwake is set, or from the first Interact or spawn RPC. It gathers the MovingObstacles
 * components and calls Reset, which hides every obstacle and marks it pooled. On each unpaused
 * frame, Update calls Move, which advances active obstacles, pools those past the limit and asks
 * TryToSpawnNextObstacle to release the next one after a wait. Online, only the PhotonView owner
 * decides spawns and sends them to every client through RPCSpawnObstacle.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovingObstacleEvent : MonoBehaviour
{

    [SerializeField]
    private bool m_startOnAwake;
    [SerializeField]
    public List<GameObject> Obstacles;	
    [SerializeField]
    public float Speed = 0;
    [SerializeField]
    private Transform m_startLimit, m_endLimit;
    [SerializeField]
    private Vector2 m_moveDirection = Vector2.right;
    [SerializeField]
    private float m_maxTimeToRespawn = 1;
    [SerializeField]
    private int m_maximumNumberOfSpawnedObstacles = 1;
    [SerializeField]
    private bool m_randomizeRespawnTime;
    [SerializeField]
    private float m_minTimeToRespawn;
    [SerializeField]
    private float m_timeToWaitBeforeSpawns = 0;
    [SerializeField]
    private bool m_randomizePooling;
    [SerializeField]
    [Range(0, 100)]
    private float m_randomizePoolingChance = 20;

    private List<MovingObstacles> m_movingObstacles;

    private int m_nextObjectToSpawn = -1;
    private bool[] m_isObjectPooled;
    /// <summary>
    /// Last collider bounds of each obstacle, refreshed while it moves and used for spawn offsets
    /// and the end checks.
    /// </summary>
    private Bounds[] m_movingObstaclesBounds;

    [SerializeField]
    private bool m_delayedEnd;
    [SerializeField]
    private bool m_endWhenPieceIsPooled;
    [SerializeField]
    private bool m_endWhenLastSpawnedPieceCrossScreen;

    private StageReferences m_stageReferences;

    private bool m_isRunning;
    private bool m_initialized;
    private bool m_ended;
    private bool m_wantToEnd;
    /// <summary>
    /// Count of active obstacles as seen by the spawning side; only TryToSpawnNextObstacle
    /// increments it, while every pool decrements it.
    /// </summary>
    private int m_spawnedObstacles;
    private int m_lastSpawnedObject = -1;
    private float m_spawnTimer;
    private Vector3 m_objPosition;
    private float m_objMinX, m_objMaxX, m_objMinY, m_objMaxY;

    private PhotonView m_photonView;

    private MovingObstacleWarning m_obstacleWarning;

    public bool Ended
    {
        get{ return m_ended; }
    }

    /// <summary>
    /// Online play needs a PhotonView for the spawn RPC, so one is added when missing.
    /// </summary>
    private void Start()
    {
        m_isRunning = false;

        if( GameState.isOnline )
        {
            m_photonView = GetComponent<PhotonView>();
            if( m_photonView == null )
            {
                m_photonView = gameObject.AddComponent<PhotonView>();
            }
        }

        m_obstacleWarning = FindObjectOfType<MovingObstacleWarning>();

        if( m_startOnAwake )
        {
            Initialize();
        }
    }

    /// <summary>
    /// Runs only once. Entries without a MovingObstacles component in their children are skipped,
    /// so the indices used later refer to the filtered list, not to Obstacles.
    /// </summary>
    private void Initialize()
    {
        if( m_initialized )
        {
            return ;
        }

        m_initialized = true;

        m_stageReferences = FindObjectOfType<StageReferences>();

        m_movingObstacles = new List<MovingObstacles>();

        MovingObstacles mObj;
        for( int i = 0 ; i < Obstacles.Count ; i++ )
        {
            if( Obstacles[i] == null )
            {
                continue;
            }

            mObj = Obstacles[i].GetComponentInChildren<MovingObstacles>();
            if( mObj == null )
            {
                continue;
            }

            m_movingObstacles.Add(mObj);
        }

        if( m_obstacleWarning != null )
        {
            m_obstacleWarning.Initialize( m_moveDirection * -1, m_movingObstacles.ToArray() );
        }

        Reset();
    }

    /// <summary>
    /// Parks all obstacles hidden at a limit, marks each one pooled and re-reads its bounds, so
    /// spawning restarts from index 0 with nothing active. Returns with the state unchanged when a
    /// limit is unassigned or Initialize has not run.
    /// </summary>
    public void Reset()
    {
        if( m_startLimit == null || m_endLimit == null || m_movingObstacles == null )
        {
            return ;
        }

        m_ended = false;
        m_wantToEnd = false;

        Vector2 position = m_startLimit.position;
        if( m_moveDirection.x < 0 )
        {
            position = m_endLimit.position;
        }

        for( int i = 0 ; i < m_movingObstacles.Count ; i++ )
        {
            m_movingObstacles[i].gameObject.SetActive(false);
            m_movingObstacles[i].transform.position = position;
            m_movingObstacles[i].IsRunning = false;
        }

        m_nextObjectToSpawn = 0;
        m_spawnedObstacles = 0;

        // The arrays are sized on the first Reset only, matching the obstacle count from
        // Initialize.
        if( m_isObjectPooled == null )
        {
            m_isObjectPooled = new bool[m_movingObstacles.Count];
        }

        if( m_movingObstaclesBounds == null )
        {
            m_movingObstaclesBounds = new Bounds[m_movingObstacles.Count];
        }

        for( int i = 0 ; i < m_movingObstacles.Count ; i++ )
        {
            m_isObjectPooled[i] = true;
            m_movingObstaclesBounds[i] = m_movingObstacles[i].Collider.GetCollider().bounds;
        }

        m_isRunning = true;
    }

    private void Update()
    {
        if( m_ended || !m_isRunning || CheckGamePaused() )
        {
            return ;
        }

        Move();
    }

    private bool CheckGamePaused()
    {
        return StageController.IsGamePaused || StageController.SpecialInAction;
    }

    /// <summary>
    /// The first call initializes, which also resets. Later calls restart the stream only offline
    /// or on the owner, because other clients never spawn on their own.
    /// </summary>
    public void Interact()
    {
        if( !m_initialized )
        {
            Initialize();
        }
        else if( !GameState.isOnline || m_photonView.isMine )
        {
            Reset();
        }
    }

    /// <summary>
    /// Ignored once an end is pending or done; without m_delayedEnd the stream ends at once.
    /// </summary>
    public void CutsceneEnded()
    {
        if( m_wantToEnd || m_ended )
        {
            return ;
        }

        if( m_delayedEnd )
        {
            m_wantToEnd = true;

            if( m_endWhenLastSpawnedPieceCrossScreen )
            {
                // This is the anchor on the side obstacles enter from: the lower left when moving
                // right, the upper right when moving left.
                float x = m_stageReferences.anchor_lowerLeft.transform.position.x;
                if( m_moveDirection.x < 0 )
                {
                    x = m_stageReferences.anchor_upperRight.transform.position.x;
                }

                // Finds the active obstacle whose cached bounds centre is nearest that anchor and
                // treats it as the last spawned. With none active, min stays at float.MaxValue.
                float min = float.MaxValue;
                float temp = 0;
                for( int i = 0 ; i < m_movingObstacles.Count ; i++ )
                {
                    if( m_isObjectPooled[i] )
                    {
                        continue;
                    }
                    temp = Mathf.Abs( m_movingObstaclesBounds[i].center.x - x );
                    if( temp < min )
                    {
                        min = temp;
                        m_lastSpawnedObject = i;
                    }
                }

                // If even that obstacle is at least the warning's trigger distance from the entry
                // anchor, the stream ends at once. With no active obstacle it always ends here, as
                // long as a warning exists.
                if( m_obstacleWarning != null && min >= m_obstacleWarning.minimunDistanceForTrigger )
                {
                    End();
                }
            }
        }
        else
        {
            End();
        }
    }

    /// <summary>
    /// m_ended is set before pooling so that DoRandomizeSpawnTime returns early for each obstacle
    /// pooled here.
    /// </summary>
    private void End()
    {
        m_ended = true;
        m_isRunning = false;
        for( int i = 0 ; i < m_movingObstacles.Count ; i++ )
        {
            Pool(i);
        }
    }

    private void Move()
    {
        if( m_ended )
        {
            return ;
        }

        for( int i = 0 ; i < m_movingObstacles.Count ; i++ )
        {
            if( m_isObjectPooled[i] )
            {
                continue;
            }

            m_movingObstacles[i].transform.Translate( Speed * m_moveDirection * Time.deltaTime );

            m_movingObstaclesBounds[i] = m_movingObstacles[i].Collider.GetCollider().bounds;

            // The bounds are padded by 10 units on each side, so an obstacle counts as gone only
            // once it is 10 units beyond a limit or anchor.
            m_objMinX = m_movingObstaclesBounds[i].min.x - 10;
            m_objMaxX = m_movingObstaclesBounds[i].max.x + 10;
            m_objMinY = m_movingObstaclesBounds[i].min.y - 10;
            m_objMaxY = m_movingObstaclesBounds[i].max.y + 10;

            //Check to see if all the object moved out of the screen.
            if( m_wantToEnd && m_endWhenLastSpawnedPieceCrossScreen && i == m_lastSpawnedObject )
            {
                if( ( m_moveDirection.x < 0 && m_objMaxX < m_stageReferences.anchor_lowerLeft.transform.position.x ) ||
                    ( m_moveDirection.x > 0 && m_objMinX > m_stageReferences.anchor_upperRight.transform.position.x ) ||
                    ( m_moveDirection.y < 0 && m_objMaxY < m_stageReferences.anchor_lowerLeft.transform.position.y ) ||
                    ( m_moveDirection.y > 0 && m_objMinY > m_stageReferences.anchor_upperRight.transform.position.y ) )
                {
                    End();
                }
            }

            // An obstacle is pooled once its padded box has fully passed the limit on the exit
            // side: the start limit when moving negative, the end limit when moving positive.
            if( m_moveDirection.x != 0 )
            {
                if( m_moveDirection.x < 0 )
                {
                    if( m_objMaxX < m_startLimit.transform.position.x )
                    {
                        Pool(i);
                    }
                }

                if( m_moveDirection.x > 0 )
                {
                    if( m_objMinX > m_endLimit.transform.position.x )
                    {
                        Pool(i);
                    }
                }
            }

            if( m_moveDirection.y != 0 )
            {
                if( m_moveDirection.y < 0 )
                {
                    if( m_objMaxY < m_startLimit.transform.position.y )
                    {
                        Pool(i);
                    }
                }

                if( m_moveDirection.y > 0 )
                {
                    if( m_objMinY > m_endLimit.transform.position.y )
                    {
                        Pool(i);
                    }
                }
            }
        }

        // Runs after every Move, so the spawn timer advances only while the stream runs and the
        // game is not paused.
        TryToSpawnNextObstacle();
    }

    /// <summary>
    /// Returns early for an obstacle that is already pooled, so a repeated End does not lower the
    /// count twice.
    /// </summary>
    private void Pool( int index )
    {
        if( m_isObjectPooled[index] )
        {
            return ;
        }

        m_isObjectPooled[index] = true;
        m_movingObstacles[index].gameObject.SetActive(false);
        m_movingObstacles[index].IsRunning = false;

        m_spawnedObstacles--;
        // Clients receive spawns by RPC without incrementing the count, so this clamp keeps their
        // pooling from driving it below zero.
        if( m_spawnedObstacles < 0 )
        {
            m_spawnedObstacles = 0;
        }

        DoRandomizeSpawnTime();

        if( m_wantToEnd && m_endWhenPieceIsPooled )
        {
            End();
        }
    }

    /// <summary>
    /// Restarts the wait for the next spawn and, when randomizing, draws a new wait between the
    /// minimum and maximum times.
    /// </summary>
    private void DoRandomizeSpawnTime()
    {
        if( m_ended )
        {
            return;
        }

        m_spawnTimer = 0;

        if( m_randomizeRespawnTime )
        {
            m_timeToWaitBeforeSpawns = Random.Range( m_minTimeToRespawn, m_maxTimeToRespawn );
        }
    }

    private void TryToSpawnNextObstacle()
    {
        // A requested end with neither delayed condition stops the stream at the first spawn
        // attempt.
        if( m_wantToEnd && !m_endWhenLastSpawnedPieceCrossScreen && !m_endWhenPieceIsPooled )
        {
            End();
        }

        if( m_ended || ( GameState.isOnline && !m_photonView.isMine ) )
        {
            return ;
        }

        if( m_spawnedObstacles >= m_maximumNumberOfSpawnedObstacles || m_spawnedObstacles >= m_movingObstacles.Count )
        {
            return ;
        }

        if( m_nextObjectToSpawn < 0 )
        {
            Debug.LogWarning( "[MovingObstacleEvent] Nothing pooled yet!" );
            return;
        }

        if( !m_isObjectPooled[m_nextObjectToSpawn] )
        {
            Debug.LogWarning( "[MovingObstacleEvent] Next objext to spawn is already spawned??!?!?!" );
            CalculateNextObstacleToSpawn();
            return;
        }

        // The wait is checked before the frame time is added. With a 1 second wait at 60 frames
        // per second, the spawn comes about 61 frames after the timer reset, and a zero wait
        // spawns on the next attempt.
        if( m_spawnTimer < m_timeToWaitBeforeSpawns )
        {
            m_spawnTimer += Time.deltaTime;
            return ;
        }

        if( !GameState.isOnline )
        {
            SpawnObstacle(m_nextObjectToSpawn);
        }
        else
        {	
            // AllViaServer delivers the RPC to every client, this one included, so the owner also
            // spawns through RPCSpawnObstacle.
            m_photonView.RPC("RPCSpawnObstacle", PhotonTargets.AllViaServer, m_nextObjectToSpawn);
        }

        m_spawnedObstacles++;

        DoRandomizeSpawnTime();

        CalculateNextObstacleToSpawn();
    }

    /// <summary>
    /// Example with a 20 percent chance: when Random.value is below 0.2, random indices are drawn
    /// up to 10 times until a pooled one comes up. The last draw may still be active, which the
    /// next attempt logs and replaces. Otherwise the index advances and wraps to 0.
    /// </summary>
    private void CalculateNextObstacleToSpawn()
    {
        if( m_randomizePooling && Random.value < m_randomizePoolingChance/100 )
        {
            int tries = 0;
            int maxTries = 10;
            do{
                m_nextObjectToSpawn = Random.Range( 0, m_movingObstacles.Count );
                tries++;
            }while( !m_isObjectPooled[m_nextObjectToSpawn] && tries < maxTries );
        }
        else
        {
            m_nextObjectToSpawn++;
            if( m_nextObjectToSpawn >= m_movingObstacles.Count )
            {
                m_nextObjectToSpawn = 0;
            }
        }
    }

    /// <summary>
    /// Places the obstacle one bounds size outside the entry limit so it slides in from beyond it.
    /// Example: moving right from a start limit at x=0, a 4-wide obstacle starts at x=-4.
    /// </summary>
    public void SpawnObstacle( int index )
    {
        m_isObjectPooled[index] = false;

        // The start limit is used for rightward or straight upward motion, the end limit
        // otherwise.
        if( m_moveDirection.x > 0 || ( m_moveDirection.x == 0 && m_moveDirection.y > 0 ) )
        {
            m_objPosition = m_startLimit.transform.position;
        }
        else
        {
            m_objPosition = m_endLimit.transform.position;
        }

        if( m_moveDirection.x != 0 )
        {
            m_objPosition.x -= Mathf.Sign(m_moveDirection.x) * m_movingObstaclesBounds[index].size.x;
        }

        if( m_moveDirection.y != 0 )
        {
            m_objPosition.y -= Mathf.Sign(m_moveDirection.y) * m_movingObstaclesBounds[index].size.y;
        }

        m_movingObstacles[index].transform.position = m_objPosition;
        m_movingObstacles[index].IsRunning = true;
        m_movingObstacles[index].gameObject.SetActive(true);
    }

    [PunRPC]
    public void RPCSpawnObstacle( int index )
    {
        if( !m_initialized )
        {
            Initialize();
        }
        else if( m_ended )
        {
            if( m_photonView.isMine )
            {
                return ;
            }
            Reset();
        }

        SpawnObstacle(index);
    }

    /// <summary>
    /// Editor aid that draws chevrons at each limit and a line between them.
    /// </summary>
    public void OnDrawGizmos()
    {
        if( m_startLimit == null || m_endLimit == null )
        {
            return ;
        }

        Debug.DrawRay( m_startLimit.position, new Vector3( -30, 30, 0 ), Color.magenta );
        Debug.DrawRay( m_startLimit.position, new Vector3( -30, -30, 0 ), Color.magenta );

        Debug.DrawRay( m_endLimit.position, new Vector3( 30, 30, 0 ), Color.magenta );
        Debug.DrawRay( m_endLimit.position, new Vector3( 30, -30, 0 ), Color.magenta );

        Debug.DrawLine( m_startLimit.position, m_endLimit.position, Color.magenta );
    }
}
