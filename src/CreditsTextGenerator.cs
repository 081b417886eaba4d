/*
 * Holds inspector references to three credits anchors and two line prefabs; it runs no logic.
 */
using UnityEngine;

public class CreditsTextGenerator : MonoBehaviour {
    public Transform m_creditsCenter;
    public Transform m_creditsLeft;
    public Transform m_creditsRight;

    //Prefabs
    public GameObject m_prefabLineNormal;
    public GameObject m_prefabLineTitle;
}
