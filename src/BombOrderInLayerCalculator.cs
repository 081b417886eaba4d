/*
 * Moves the sprite to a middle sorting layer once its world Y reaches the first threshold, and
 * back to its starting layer at the second. Each switch fires at most once, and Interact stops
 * both by disabling the component.
 */
using UnityEngine;

public class BombOrderInLayerCalculator : MonoBehaviour
{
    tk2dSprite m_sprite;

    string m_startSortingLayer;
    [SerializeField] string m_middleSortingLayer;

    [SerializeField] int m_YToChangeSortingLayerFirstTime = 960;
    [SerializeField] int m_YToChangeSortingLayerSecondTime = 960;

    bool m_changedFirst = false;
    bool m_changedSecond = false;

    Vector3 m_currentPos;
    Renderer m_renderer;

    void Start ()
    {
        m_sprite = GetComponent<tk2dSprite>();
        m_renderer = m_sprite.GetComponent<Renderer>();
        m_startSortingLayer = m_renderer.sortingLayerName;
    }

    private void Update()
    {
        m_currentPos = transform.position;

        if(!m_changedFirst && m_currentPos.y >= m_YToChangeSortingLayerFirstTime)
        {
            m_renderer.sortingLayerName = m_middleSortingLayer;
            m_changedFirst = true;
        }

        // With both thresholds at the default 960, both checks pass in the same frame, so the
        // start layer wins.
        if (!m_changedSecond && m_currentPos.y >= m_YToChangeSortingLayerSecondTime)
        {
            m_renderer.sortingLayerName = m_startSortingLayer;
            m_changedSecond = true;
        }
    }

    public void Interact()
    {
        enabled = false;
    }
}
