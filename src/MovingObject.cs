using UnityEngine;

/// <summary>
/// Moving objects for the moving objects controller
/// </summary>
public class MovingObject : MonoBehaviour
{

    /// <summary>
    /// Dimensions of the object (renderer bounds)
    /// </summary>
    public Vector2 ObjectLength;

    /// <summary>
    /// Renderers of the object and its children
    /// </summary>
    private Renderer[] m_renderers;

    /// <summary>
    /// Awake
    /// </summary>
    private void Awake()
    {        
        // Renderers are cached once; children added later are not counted in the bounds.
        m_renderers = gameObject.GetComponentsInChildren<Renderer>();     
    }

    /// <summary>
    /// Calculate the bounds of the object
    /// </summary>
    public void CalculateObjectBounds()
    {
        // Starts as a zero-size box at the pivot, so the pivot is always inside the bounds even if
        // renderers lie elsewhere.
        Bounds _totalBounds = new Bounds(gameObject.transform.position, Vector3.zero);

        for (int i = 0; i < m_renderers.Length; i++)
        {
            _totalBounds.Encapsulate(m_renderers[i].bounds);
        }       
        
        // Holds the size in world units of the pivot plus all cached renderers.
        ObjectLength = _totalBounds.size;
    }

    private void OnDrawGizmosSelected()
    {
        if (m_renderers == null || m_renderers.Length == 0)
            return;

        Vector3 _bottomLeft = m_renderers[0].bounds.center;

        Gizmos.color = Color.white;
        Gizmos.DrawWireCube(_bottomLeft, m_renderers[0].bounds.size);
    }
}
