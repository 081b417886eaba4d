/*
 * Moves a background layer by a fraction of the main camera's per-frame movement to produce
 * parallax. Start caches the camera, the stage corner anchors from StageReferences on the main
 * camera, and the layer's renderer bounds. Unless AlwaysActive is set, Update stays idle until
 * either anchor's x falls inside those bounds. From then on, each frame it applies the camera
 * delta scaled by speedX and speedY, optionally smoothed and floored. previousCameraPosition is
 * refreshed while waiting and on activation, so camera motion from before that point never moves
 * the layer.
 */
using UnityEngine;

public class ParallaxLayer : MonoBehaviour {

    public float                    speedX;
    public float                    speedY;
    
    public bool moveInOppositeDirection;
    
    public bool AlwaysActive;

    private Transform               cameraTransform;
    private Vector3                 previousCameraPosition;
    /// <summary>
    /// Holds only this frame's offset; it is reassigned every frame, not accumulated.
    /// </summary>
    private Vector3                 m_totaltranslation;
    /// <summary>
    /// Smoothing state. It is overwritten with the floored position when m_floorToIntPositions is
    /// set.
    /// </summary>
    private Vector3                 m_cachedPosition;
    
    private bool                    previousMoveParallax;
    private bool                    isActive;
    private Bounds bounds ;
    
    private Transform stageRight;
    private Transform stageLeft;

    [SerializeField]
    private bool m_floorToIntPositions;

    [SerializeField]
    private bool m_applySmoothing;
    [SerializeField]
    [Tooltip("If Apply Smoothing is set, use this factor for smoothing. Lower is smoother.")]
    private float m_smoothFactor = 100.0f;
    [SerializeField]
    private float m_waitBeforeStart;

    private Vector3 m_deltaCamDistance;
    private int m_direction = 1;

    /// <summary>
    /// Starts the bounds at this object's own renderer or, failing that, at the first child's
    /// position with zero size. It then grows them to include every renderer found by
    /// GetComponentsInChildren. With neither a renderer nor a child, the bounds keep their default
    /// zero size at the origin.
    /// </summary>
    void Encap()
    {
        Renderer[] rends = gameObject.GetComponentsInChildren<Renderer>();

        if(gameObject.GetComponent<Renderer>() != null)
        {
            bounds = new Bounds(transform.position, Vector3.zero);
            bounds.Encapsulate(gameObject.GetComponent<Renderer>().bounds);
        }else
        if(gameObject.transform.childCount > 0)
        {
            bounds = new Bounds(gameObject.transform.GetChild(0).position, Vector3.zero);
        }

        foreach(Renderer r in rends)
        {
            if (r != null)
            {
                bounds.Encapsulate(r.bounds);
            }
        }        
    }
        
	void Start () {
        StageReferences stgRef = Camera.main.GetComponent<StageReferences>();
        stageRight = stgRef.anchor_upperRight.transform;
        stageLeft = stgRef.anchor_lowerLeft.transform;

        GameObject cam =  Camera.main.gameObject;
        cameraTransform = cam.transform;

        m_totaltranslation = Vector3.zero;
        m_cachedPosition = transform.position;
        previousCameraPosition = cameraTransform.position;
        Encap();

        isActive = AlwaysActive;
	}

    void Update()
    {
        // Counts down the start delay while tracking the camera, so the first real delta does not
        // include movement made during the wait.
        if (m_waitBeforeStart > 0)
        {
            m_waitBeforeStart -= Time.deltaTime;
            previousCameraPosition = cameraTransform.position;
            return;
        }

        if(!isActive) 
        {
            // Activates when either anchor's x lies strictly between bounds.min.x and
            // bounds.max.x. For example, with bounds of 100..500, a left anchor at 120 activates
            // the layer.
            if(
                (stageLeft.transform.position.x > bounds.min.x && stageLeft.transform.position.x < bounds.max.x)||
                (stageRight.transform.position.x < bounds.max.x && stageRight.transform.position.x > bounds.min.x )
            ) {
                Activate();
            }
            
            return;
        }
        
        m_deltaCamDistance = (cameraTransform.position - previousCameraPosition);

        m_direction = moveInOppositeDirection ? -1 : 1;

        // Example: the camera moves 10 on x with speedX = 0.5, giving 5, or -5 when
        // moveInOppositeDirection is set.
        m_totaltranslation.x = m_deltaCamDistance.x * speedX * m_direction;
        m_totaltranslation.y = m_deltaCamDistance.y * speedY * m_direction;
        
        if (m_applySmoothing)
        {
            // Vector3.Lerp clamps its factor to [0,1]. With the default factor of 100 and any
            // deltaTime of 0.01 or more, the full translation is applied. With deltaTime 0.005
            // only half is applied, and the rest is not carried over because the next frame
            // recomputes the translation from the new camera delta.
            m_cachedPosition = Vector3.Lerp(m_cachedPosition, m_cachedPosition + m_totaltranslation, m_smoothFactor * Time.deltaTime);
            transform.position = m_cachedPosition;
        }
        else
        {
            // Transform.Translate without a Space argument moves in the object's local space.
            transform.Translate(m_totaltranslation);
        }

        if (m_floorToIntPositions)
        {
            // Floors each axis, so -0.5 becomes -1. It also resyncs the smoothing cache with the
            // snapped position.
            m_cachedPosition = transform.position;
            m_cachedPosition.x = Mathf.FloorToInt(m_cachedPosition.x);
            m_cachedPosition.y = Mathf.FloorToInt(m_cachedPosition.y);
            m_cachedPosition.z = Mathf.FloorToInt(m_cachedPosition.z);
            transform.position = m_cachedPosition;
        }


        // Stores this frame's camera position for the next frame's delta.
        previousCameraPosition = cameraTransform.position;
    }

    /// <summary>
    /// Resets the reference position so the layer does not jump by the camera movement made while
    /// it was inactive.
    /// </summary>
    void Activate()
    {
        previousCameraPosition = cameraTransform.position;
        isActive = true;
    }
}
