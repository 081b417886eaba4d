/*
 * Holds inspector-set references to a selector object and an optional button dispatcher.
 */
using UnityEngine;

public class GUIMenuItem : MonoBehaviour
{
    public GameObject selectorElement;
    public GUIButtonDispatcher actionButton = null;
}
