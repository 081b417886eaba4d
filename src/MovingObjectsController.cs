using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Component that will read a list of objects and set them
/// to move through one direction
/// </summary>
public class MovingObjectsController : MonoBehaviour
{   
    /// <summary>
    /// Set if the component will initialize on awake
    /// </summary>
    [SerializeField]
    private bool m_startOnAwake;

    /// <summary>
    /// The moving direction
    /// </summary>
    [SerializeField]
    private Vector2 m_moveDirection = Vector2.right;

    /// <summary>
    /// Layers that are being used
    /// </summary>
    [SerializeField]
    private List<MovingObjectsLayer> m_objectsToMove;

    /// <summary>
    /// If it will reposition the objects on their positions based on the list order
    /// </summary>
    [SerializeField]
    private bool m_repositionOnStart;

    /// <summary>
    /// If its fill the length based on the line to spawn
    /// </summary>
    [SerializeField]
    private bool m_fillLength = true;

    /// <summary>
    /// Screen positions to where the objects will reset.
    /// Fill start limit only to x axis, fill end to y axis
    /// </summary>
    [SerializeField]
    private Transform m_startLimit;
    [SerializeField]
    private Transform m_endLimit;

    [SerializeField]
    private bool m_compareX = true;

    [SerializeField]
    private bool m_compareY;

    [SerializeField]
    private bool m_delayedEnd;
    [SerializeField]
    private bool m_endWhenPieceSpawn;
    [SerializeField]
    private bool m_endWhenPieceIsPooled;
    [SerializeField]
    private bool m_endWhenLastSpawnedPieceCrossScreen;

    /// <summary>
    /// Flag to know if the component is ended
    /// </summary>
    private bool m_paused;
    private bool m_initialized;
    private bool m_ended;
    private bool m_wantToEnd;

    /// <summary>
    /// Local flag
    /// </summary>
    private bool m_layersFinished;

    /// <summary>
    /// Get the end flag
    /// </summary>
    public bool Ended
    {
        get
        {
            return m_ended;
        }
    }

    /// <summary>
    /// Start
    /// </summary>
    void Start()
    {
        if (m_startOnAwake)
        {
            Initialize();
        }
    }

    /// <summary>
    /// Used to initialize the scroll
    /// </summary>
    public void Initialize()
    {
        // Initializes only once; later calls to Interact reset the layers instead.
        if (m_initialized)
            return;

        StageReferences _stageReferences = FindObjectOfType<StageReferences>();

        for (int i = 0; i < m_objectsToMove.Count; i++)
        {
            m_objectsToMove[i].Initialize(this, m_startLimit, m_endLimit, m_moveDirection, m_fillLength, m_compareX, m_compareY, m_repositionOnStart, _stageReferences);
        }

        m_initialized = true;
    }

    /// <summary>
    /// Update
    /// </summary>
    private void Update()
    {
        // Nothing moves once ended, while paused, or while the game is paused or a special is
        // playing.
        if (m_ended || m_paused || CheckGamePaused())
            return;
        
        // The controller ends only in the frame every layer reports Ended.
        m_layersFinished = true;

        //Run one by one
        for (int i = 0; i < m_objectsToMove.Count; i++)
        {
            m_objectsToMove[i].Move(Time.deltaTime);
            m_layersFinished &= m_objectsToMove[i].Ended;
        }

        m_ended = m_layersFinished;
    }

    /// <summary>
    /// Interact with the object, used to setup a scene transition
    /// </summary>
    public void Interact()
    {
        // Interact also unpauses, so it restarts a scroller halted with Pause.
        m_paused = false;

        if (!m_initialized)
        {
            Initialize();
        }
        else
        {
            m_wantToEnd = false;

            for (int i = 0; i < m_objectsToMove.Count; i++)
            {                
                m_objectsToMove[i].Reset();
            }
        }
    }

    /// <summary>
    /// Ends the cutscene
    /// </summary>
    public void CutsceneEnded()
    {
        // Repeated calls after an end has been requested or reached do nothing.
        if (m_wantToEnd || m_ended)
        {
            return;
        }
        else if (m_delayedEnd)
        {
            m_wantToEnd = true;

            //Call end to each layer
            for (int i = 0; i < m_objectsToMove.Count; i++)
            {
                m_objectsToMove[i].End(m_endWhenPieceSpawn, m_endWhenPieceIsPooled, m_endWhenLastSpawnedPieceCrossScreen);
            }
        }
        else
        {
            // Without a delayed end, scrolling stops on the next Update.
            m_ended = true;
        }
    }

    /// <summary>
    /// Set the component speed
    /// </summary>
    public void SetSpeed(float p_speed, int p_layer = -1)
    {
        //Affect all objects
        if (p_layer < 0)
        {
            for (int i = 0; i < m_objectsToMove.Count; i++)
            {
                m_objectsToMove[i].LayerSpeed = p_speed;
            }
        }
        //Affect Specific layer
        else
        {
            m_objectsToMove[p_layer].LayerSpeed = p_speed;
        }
    }

    /// <summary>
    /// Return whats the current speed for the p_layer
    /// </summary>
    public float GetLayerSpeed(int p_layer)
    {
        return m_objectsToMove[p_layer].LayerSpeed;
    }

    /// <summary>
    /// Sets if the component is paused
    /// </summary>
    public void Pause(bool p_paused)
    {
        m_paused = p_paused;
    }

    /// <summary>
    /// Check if the game is paused
    /// </summary>
    private bool CheckGamePaused()
    {
        return StageController.IsGamePaused || StageController.SpecialInAction;
    }

    /// <summary>
    /// Return a copy of the sorce object to spawn it next or last on the controller
    /// </summary>
    public GameObject GetCopy(GameObject p_source)
    {
        // The copy goes under the source's parent so it moves in the same space.
        GameObject _newObject = GameObject.Instantiate(p_source);
        _newObject.transform.parent = p_source.transform.parent;

        return _newObject;
    }

    /// <summary>
    /// Draw debug
    /// </summary>
    public void OnDrawGizmos()
    {
        if (m_startLimit == null || m_endLimit == null)
            return;

        Debug.DrawRay(m_startLimit.position, Vector3.one * 30, Color.magenta);
        Debug.DrawRay(m_endLimit.position, Vector3.one * 30, Color.magenta);

        Debug.DrawLine(m_startLimit.position, m_endLimit.position, Color.magenta);
    }
}
