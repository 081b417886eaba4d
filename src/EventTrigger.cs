/*
 * Fires a one-shot reaction when a tracked x position reaches configured range markers. Each
 * frame, Update takes that position from the camera target or from a trigger object, compares its
 * x with the left or right marker, and calls Interact on a match. Interact runs the overridable
 * InRange hook and then clears b_authorizeTest, so later Update and Interact calls return early.
 * Subclasses such as Wave put their behaviour in InRange. In the editor, OnDrawGizmos draws the
 * markers.
 */
using UnityEngine;

public class EventTrigger : MonoBehaviour {

    [Header("Object Trigger")]
    public GameObject go_rangeLeft;
    public GameObject go_rangeRight;
    public GameObject go_triggerObject;

    [Header("Trigger Type")]
    public bool b_triggerWithCamera = true;
    public bool b_checkBothSides;
    /// <summary>
    /// Set to true on the first successful Interact and never cleared in this class, so subclasses
    /// can read it as "has fired".
    /// </summary>
    protected bool b_inRange;

    //Cached
    private bool b_authorizeTest = true;

    /// <summary>
    /// Holds the position compared against the markers. It is refreshed every frame before any
    /// test.
    /// </summary>
    private Vector3 m_triggerPos = Vector3.zero;

    private CameraTargetController m_cameraTarget;

    /// <summary>
    /// X of the camera view's far edge, used only by the two-sided test.
    /// </summary>
    private float m_rightCameraPos;

	// Use this for initialization
	void Start () {
        // FindObjectOfType returns null when the scene has no CameraTargetController. In camera
        // mode, Update then does nothing.
        m_cameraTarget = FindObjectOfType<CameraTargetController>();

        //Only raise warning if no camera target is found in the scene and that the trigger member is empty.
        if ((m_cameraTarget == null) && (go_triggerObject == null))
        {
            Debug.LogWarning("[EventTrigger/Wave] No Trigger Object for this wave " + gameObject.name + "! Ensure it will start by calling StartWave!");
        }
    }

    public virtual void Update()
    {
        // Once the trigger has fired, b_authorizeTest is false, so this returns at once on every
        // later frame.
        if ((!b_authorizeTest) || ((b_triggerWithCamera) && (m_cameraTarget == null)))
        {
            return;
        }

        if (b_triggerWithCamera)
        {
            m_triggerPos = m_cameraTarget.GetCameraPosition();
        }
        else if (go_triggerObject != null)
        {
            m_triggerPos = go_triggerObject.transform.position;
        }
        else
        {
            return;
        }

        // Single-sided mode: the left marker wins when it is set, and the right marker is only
        // used when the left is null. The trigger fires once x is at or past the marker; for
        // example, with the marker at 100, x = 99.5 waits and x = 100 fires.
        if (!b_checkBothSides)
        {
            if (go_rangeLeft != null)
            {
                if (m_triggerPos.x >= go_rangeLeft.transform.position.x)
                {
                    Interact();
                }
            }
            else//Check right separately
            {
                if (go_rangeRight != null)
                {
                    if (m_triggerPos.x >= go_rangeRight.transform.position.x)
                    {
                        Interact();
                    }
                }
            }
        }
        else//Two lines are included
        {
            // Adds twice HalfCameraSize to the camera position's x. For example, x = 50 with
            // HalfCameraSize = 160 gives 370.
            m_rightCameraPos = m_cameraTarget.GetCameraPosition().x + (m_cameraTarget.HalfCameraSize * 2);

            // Fires when the span from the trigger x to the far edge lies inside the two markers,
            // or when both markers lie inside that span. With markers at 0 and 400 and a span of
            // 50..370, the first clause holds.
            if ((((m_triggerPos.x >= go_rangeLeft.transform.position.x) && (m_rightCameraPos <= go_rangeRight.transform.position.x))) ||
                (((go_rangeLeft.transform.position.x >= m_triggerPos.x ) && (go_rangeLeft.transform.position.x <= m_rightCameraPos) &&
                 (go_rangeRight.transform.position.x >= m_triggerPos.x ) && (go_rangeRight.transform.position.x <= m_rightCameraPos))))
            {
                Interact();
            }
        }
    }

    public void Interact()
    {
        if (!b_authorizeTest)
        {
            return;
        }

        // InRange runs before the flags are set, so a subclass that returns early from InRange
        // still disables any further tests.
        InRange();

        b_inRange = true;
        b_authorizeTest = false;
    }

    /// <summary>
    /// Empty hook, called at most once through Interact. Subclasses override it to react to the
    /// trigger.
    /// </summary>
    public virtual void InRange()
    {

    }

    public virtual void OnDrawGizmos()
    {
        Vector3 up = new Vector3(0, 20, 0);
        Vector3 down = new Vector3(0, -20, 0);

        Vector3 orign = this.transform.position;
        Vector3 dest = this.transform.position;

        if (go_rangeLeft != null)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(go_rangeLeft.transform.position, go_rangeLeft.transform.position + up);
            Gizmos.DrawLine(go_rangeLeft.transform.position, go_rangeLeft.transform.position + down);

            orign = go_rangeLeft.transform.position;
        }

        if (go_rangeRight != null)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(go_rangeRight.transform.position, go_rangeRight.transform.position + up);
            Gizmos.DrawLine(go_rangeRight.transform.position, go_rangeRight.transform.position + down);

            dest = go_rangeRight.transform.position;

        }

        Gizmos.color = Color.red;
        Gizmos.DrawLine(orign, dest);
    }
}
