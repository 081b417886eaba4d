/*
 * Scrolls a list of pieces as one continuous strip between two limit transforms, recycling each
 * piece that moves past a limit. Initialize must run first: it turns each configured GameObject
 * into a MovingObject and measures it, optionally clones the first piece until the strip covers
 * the span, and then calls Reset to lay the pieces out. Move is called with a frame's delta time.
 * It shifts every active piece, pools a piece once it has fully crossed a limit, and brings a
 * pooled piece back behind the rear one whenever the active length no longer exceeds the span. End
 * arms one of three stop conditions, and Ended reports when one of them has fired.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MovingObjectsLayer
{
    /// <summary>
    /// Source objects; the same GameObject may appear more than once, in which case Initialize adds
    /// a copy rather than reusing its component.
    /// </summary>
    [SerializeField]
    public List<GameObject> ObjectsInLayer;
    [SerializeField]
    public float LayerSpeed ;
    [SerializeField]
    public bool UseFixedLength;
    /// <summary>
    /// When UseFixedLength is set, every piece is given FixedLength on both axes instead of its
    /// measured bounds.
    /// </summary>
    [SerializeField]
    public float FixedLength;
    [SerializeField]
    public bool FloorToIntPositions;

    private List<MovingObject> m_layerObjects;
    /// <summary>
    /// Parallel to m_layerObjects; true for a piece that is inactive and waiting to respawn. It is
    /// created on the first Reset, so its size is the piece count that Initialize produced.
    /// </summary>
    private bool[] m_isObjectPooled;

    private bool m_repositionOnStart;
    private bool m_initialized;

    private Transform m_startLimit;
    private Transform m_endLimit;
    /// <summary>
    /// The span between the limits plus the first piece's length; the strip must cover this to
    /// leave no gap.
    /// </summary>
    private float m_lengthX, m_lengthY;
    /// <summary>
    /// Summed length of the active pieces, kept in step by Pool, Respawn and Reset.
    /// </summary>
    private float m_currentLengthX, m_currentLengthY;
    private bool m_compareX, m_compareY;
    private bool m_flootToIntPositions;
    private bool m_fillLength;
    private Vector2 m_absoluteMoveDirection;
    /// <summary>
    /// Each axis is -1, 0 or 1; Respawn uses it to place a new piece behind the rear one.
    /// </summary>
    private Vector2 m_moveDirectionSign;

    private Vector2 m_moveDirection = Vector2.right;
    /// <summary>
    /// Index of a pooled piece to bring back, or -1 when none is pending.
    /// </summary>
    private int m_nextObjectToSpawn = -1;
    /// <summary>
    /// The rear piece that the next respawn lines up behind; when that end mode is armed, this
    /// piece crossing the screen ends the layer.
    /// </summary>
    private int m_lastRespawnedObject = -1;

    private Vector3 m_objPosition;
    private Vector3 m_translation;
    /// <summary>
    /// Fraction below one unit left over from earlier frames when flooring.
    /// </summary>
    private Vector3 m_translationRemainder;

    private StageReferences m_stageReferences;

    private bool m_ended;
    private bool m_wantToEnd;

    private bool m_endWhenPieceSpawn;
    private bool m_endWhenPieceIsPooled;
    private bool m_endWhenLastSpawnedPieceCrossScreen;


    public List<MovingObject> LayerObjects
    {
        get{ return m_layerObjects; }
    }

    public bool Ended
    {
        get{ return m_ended; }
    }

    /// <summary>
    /// Builds the piece list, fills the span if asked, and ends by calling Reset, which lays the
    /// pieces out and creates the pooled flags that Move relies on.
    /// </summary>
    public void Initialize( MovingObjectsController p_movingObjects, 
                            Transform p_startLimit, 
                            Transform p_endLimit, 
                            Vector2 p_moveDirection, 
                            bool p_fillLength,
                            bool p_compareX, 
                            bool p_compareY,
                            bool p_repositionOnStart,
                            StageReferences p_stageReferences )
    {
        m_startLimit = p_startLimit;
        m_endLimit = p_endLimit;

        m_moveDirection = p_moveDirection;
        m_absoluteMoveDirection = m_moveDirection;
        m_absoluteMoveDirection.x = Mathf.Abs(m_absoluteMoveDirection.x);
        m_absoluteMoveDirection.y = Mathf.Abs(m_absoluteMoveDirection.y);

        m_moveDirectionSign = p_moveDirection;
        if( m_moveDirectionSign.x != 0 )
        {
            m_moveDirectionSign.x = Mathf.Sign(m_moveDirection.x);
        }
        if( m_moveDirectionSign.y != 0 )
        {
            m_moveDirectionSign.y = Mathf.Sign(m_moveDirection.y);
        }

        m_fillLength = p_fillLength;

        m_compareX = p_compareX;
        m_compareY = p_compareY;
        m_repositionOnStart = p_repositionOnStart;

        m_stageReferences = p_stageReferences;

        m_lengthX = Mathf.Abs( m_startLimit.transform.position.x - m_endLimit.transform.position.x );
        m_lengthY = Mathf.Abs( m_startLimit.transform.position.y - m_endLimit.transform.position.y );
        
        m_layerObjects = new List<MovingObject>();

        MovingObject mObj;
        for( int i = 0 ; i < ObjectsInLayer.Count ; i++ )
        {
            mObj = ObjectsInLayer[i].GetComponent<MovingObject>();
            if( mObj == null )
            {
                mObj = ObjectsInLayer[i].AddComponent<MovingObject>();
            }

            // A duplicate entry would otherwise put one component in the list twice and move it
            // twice per frame, so the controller's copy is used instead.
            if( m_layerObjects.Contains( mObj ) )
            {
                m_layerObjects.Add( ( p_movingObjects.GetCopy( ObjectsInLayer[i] ).GetComponent<MovingObject>() ) );
            }
            else
            {
                m_layerObjects.Add( mObj );
            }
        }

        CalculateLength();

        // Adding one piece length lets the strip still cover the span while its front piece is
        // partly past a limit. Example: limits 20 apart with 5-wide pieces give 25.
        m_lengthX += m_layerObjects[0].ObjectLength.x;
        m_lengthY += m_layerObjects[0].ObjectLength.y;

        float length_x = 0;
        float length_y = 0;
        for( int i = 0 ; i < m_layerObjects.Count ; i++ )
        {
            length_x += m_layerObjects[i].ObjectLength.x;
            length_y += m_layerObjects[i].ObjectLength.y;
        }

        // Adds clones of the first piece until the summed length reaches the span on both axes.
        // Example: two 5-wide pieces sum to 10 against 25, so three copies are added to reach 25.
        if( m_fillLength )
        {
            while( length_x < m_lengthX || length_y < m_lengthY )
            {
                m_layerObjects.Add( p_movingObjects.GetCopy( m_layerObjects[0].gameObject ).GetComponent<MovingObject>() );

                length_x += m_layerObjects[0].ObjectLength.x;
                length_y += m_layerObjects[0].ObjectLength.y;
            }
        }

        m_currentLengthX = length_x;
        m_currentLengthY = length_y;

        m_initialized = true;

        Reset();
    }

    /// <summary>
    /// Sets ObjectLength on every piece, measured from its bounds or taken from FixedLength, before
    /// any total is summed.
    /// </summary>
    private void CalculateLength()
    {
        for( int i = 0 ; i < m_layerObjects.Count ; i++ )
        {
            if( !UseFixedLength )
            {
                m_layerObjects[i].CalculateObjectBounds();
            }
            else
            {
                m_layerObjects[i].ObjectLength = new Vector2( FixedLength, FixedLength );
            }
        }
    }

    /// <summary>
    /// Does nothing before Initialize or after the layer has ended. Pieces are handled in list
    /// order, and a piece pooled in this call can be respawned at the end of the same call.
    /// </summary>
    public void Move( float p_deltaTime )
    {
        if( m_ended || !m_initialized )
        {
            return ;
        }


        for( int i = 0 ; i < m_layerObjects.Count ; i++ )
        {
            if( m_isObjectPooled[i] )
            {
                continue;
            }

            // Computed per piece but identical for all; flooring here carries the dropped fraction
            // to the next frame, so steps below one unit still add up in either direction.
            m_translation = LayerSpeed * m_moveDirection * p_deltaTime;

            // Example at 0.5 units per frame: the first frame floors 0.5 to 0 and keeps 0.5; the
            // next frame adds it back to reach 1 and moves one unit, giving one unit every two
            // frames.
            if( FloorToIntPositions )
            {
                m_translation += m_translationRemainder;
                m_translation.x = Mathf.FloorToInt( m_translation.x );
                m_translation.y = Mathf.FloorToInt( m_translation.y );
                m_translation.z = Mathf.FloorToInt( m_translation.z );
            }

            m_layerObjects[i].transform.Translate(m_translation);

            m_objPosition = m_layerObjects[i].transform.position;

            //Check to see if all the object moved out of the screen.
            if( m_wantToEnd && m_endWhenLastSpawnedPieceCrossScreen && i == m_lastRespawnedObject )
            {
                // The last spawned piece past the screen anchors ends the layer.
                if( ( m_moveDirection.x < 0 && m_objPosition.x + m_layerObjects[i].ObjectLength.x < m_stageReferences.anchor_lowerLeft.transform.position.x ) ||
                    ( m_moveDirection.x > 0 && m_objPosition.x - m_layerObjects[i].ObjectLength.x > m_stageReferences.anchor_upperRight.transform.position.x ) ||
                    ( m_moveDirection.y < 0 && m_objPosition.y + m_layerObjects[i].ObjectLength.y < m_stageReferences.anchor_lowerLeft.transform.position.y ) ||
                    ( m_moveDirection.y > 0 && m_objPosition.y - m_layerObjects[i].ObjectLength.y > m_stageReferences.anchor_upperRight.transform.position.y ) )
                {
                    m_ended = true;
                }
            }

            // A piece is pooled only once its far edge has passed a limit. Moving negative,
            // position plus length must be below the start limit; moving positive, position minus
            // length must be above the end limit.
            if( m_compareX )
            {
                if( m_moveDirection.x < 0 && m_objPosition.x + m_layerObjects[i].ObjectLength.x  < m_startLimit.transform.position.x )
                {
                    Pool( i, true, false );
                }

                if( m_moveDirection.x > 0 && m_objPosition.x - m_layerObjects[i].ObjectLength.x > m_endLimit.transform.position.x )
                {
                    Pool( i, true, false );
                }
            }

            if( m_compareY )
            {
                if( m_moveDirection.y < 0 && m_objPosition.y + m_layerObjects[i].ObjectLength.y < m_startLimit.transform.position.y )
                {
                    Pool( i, false, true  );
                }

                if( m_moveDirection.y > 0 && m_objPosition.y - m_layerObjects[i].ObjectLength.y > m_endLimit.transform.position.y )
                {
                    Pool( i, false, true  );
                }
            }
        }

        if( FloorToIntPositions )
        {
            // Recomputed once per frame from the unfloored step, so every piece used the same
            // remainder this frame.
            Vector3 step = (Vector3)( LayerSpeed * m_moveDirection * p_deltaTime ) + m_translationRemainder;
            m_translationRemainder = step - new Vector3( Mathf.Floor( step.x ), Mathf.Floor( step.y ), Mathf.Floor( step.z ) );
        }

        // While the layer waits for the last spawned piece to leave the screen, no piece respawns,
        // so the strip runs out behind it.
        if( !m_ended && !( m_wantToEnd && m_endWhenLastSpawnedPieceCrossScreen ) )
        {
            // Respawns one piece per call when the active length in either axis has dropped to the
            // span or below. Example: pooling a 5-wide piece from 25 leaves 20, which is at most
            // 25, so a piece returns at the rear.
            if( m_currentLengthX <= m_lengthX || m_currentLengthY <= m_lengthY )
            {
                Respawn();
            }
        }
    }

    /// <summary>
    /// Arms the stop. The flags choose whether the layer stops at the next respawn, the next
    /// pooling, or when the rear piece leaves the screen. With all three false, nothing ever sets
    /// Ended.
    /// </summary>
    public void End( bool p_whenPieceSpawn, bool p_whenPiecePool, bool p_whenPieceCrossScreen )
    {
        m_wantToEnd = true;
        m_endWhenPieceSpawn = p_whenPieceSpawn;
        m_endWhenPieceIsPooled = p_whenPiecePool;
        m_endWhenLastSpawnedPieceCrossScreen = p_whenPieceCrossScreen;
    }

    /// <summary>
    /// Clears the stop request and, if asked, lays the pieces end to end from the start limit. Each
    /// pooled piece's length goes back into the running total before its flag is cleared.
    /// </summary>
    public void Reset()
    {
        m_wantToEnd = false;

        m_endWhenPieceSpawn = false;
        m_endWhenPieceIsPooled = false;
        m_endWhenLastSpawnedPieceCrossScreen = false;

        if( m_repositionOnStart )
        {
            Vector2 objPosition  = m_layerObjects[0].transform.position;
            if( m_compareX )
            {
                objPosition.x = m_startLimit.transform.position.x;
            }
            if( m_compareY )
            {
                objPosition.y = m_startLimit.transform.position.y;
            }
            m_layerObjects[0].transform.position = objPosition;
            m_layerObjects[0].gameObject.SetActive(true);
            for( int i = 1 ; i < m_layerObjects.Count ; i++ )
            {
                m_layerObjects[i].gameObject.SetActive(true);
                // Each piece is placed one previous length further along the absolute direction,
                // so the chain always extends toward the positive axis from the first piece.
                m_layerObjects[i].transform.position = m_layerObjects[i-1].transform.position + Vector3.Scale( m_layerObjects[i-1].ObjectLength, m_absoluteMoveDirection );
            }
        }

        m_nextObjectToSpawn = -1;
        // Makes the next respawn line up behind the rear piece: the final one in the list, or the
        // first when repositioned pieces move toward the positive axis.
        m_lastRespawnedObject = ( m_repositionOnStart && ( ( m_compareX && m_moveDirection.x > 0 ) || ( m_compareY && m_moveDirection.y > 0 ) ) ) ? 0 : m_layerObjects.Count-1;
        // Only the first call allocates; later calls undo pooling so the running total again
        // counts every piece as active.
        if( m_isObjectPooled == null )
        {
            m_isObjectPooled = new bool[m_layerObjects.Count];
        }
        else
        {
            for( int i = 0 ; i < m_isObjectPooled.Length ; i++ )
            {
                if( m_isObjectPooled[i] )
                {
                    m_currentLengthX += m_layerObjects[i].ObjectLength.x;
                    m_currentLengthY += m_layerObjects[i].ObjectLength.y;
                }
                m_isObjectPooled[i] = false;
            }
        }
    }

    /// <summary>
    /// Deactivates a piece and removes its length from the total. The first piece pooled while none
    /// is pending becomes the next to respawn.
    /// </summary>
    private void Pool( int index, bool poolInX=false, bool poolInY=false )
    {
        m_isObjectPooled[index] = true;
        m_layerObjects[index].gameObject.SetActive(false);

        m_currentLengthX -= m_layerObjects[index].ObjectLength.x;
        m_currentLengthY -= m_layerObjects[index].ObjectLength.y;

        if( m_nextObjectToSpawn < 0 )
        {
            m_nextObjectToSpawn = index;
        }

        if( m_wantToEnd && m_endWhenPieceIsPooled )
        {
            m_ended = true;
        }
    }

    /// <summary>
    /// Places the pending piece one rear-piece length behind the rear piece, against the move sign,
    /// reactivates it and makes it the new rear. Example: moving right with the rear at x=10 and
    /// length 5 puts it at x=5.
    /// </summary>
    private void Respawn()
    {
        if( m_nextObjectToSpawn < 0 )
        {
            Debug.LogWarning( "[MovingObjectsController] Nothing pooled yet!" );
            return;
        }

        m_isObjectPooled[m_nextObjectToSpawn] = false;

        m_layerObjects[m_nextObjectToSpawn].transform.position = m_layerObjects[m_lastRespawnedObject].transform.position - Vector3.Scale( m_layerObjects[m_lastRespawnedObject].ObjectLength,  m_moveDirectionSign );

        m_layerObjects[m_nextObjectToSpawn].gameObject.SetActive(true);

        m_currentLengthX += m_layerObjects[m_nextObjectToSpawn].ObjectLength.x;
        m_currentLengthY += m_layerObjects[m_nextObjectToSpawn].ObjectLength.y;

        m_lastRespawnedObject = m_nextObjectToSpawn;

        m_nextObjectToSpawn = -1;
        // The lowest pooled index becomes the next one to respawn, or -1 stays when none is
        // pooled.
        for( int i = 0 ; i < m_isObjectPooled.Length ; i++ )
        {
            if( m_isObjectPooled[i] )
            {
                m_nextObjectToSpawn = i;
                break;
            }
        }

        if( m_wantToEnd && m_endWhenPieceSpawn )
        {
            m_ended = true;
        }
    }
}
