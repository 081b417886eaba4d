/*
 * Reparents the player acquired from the container, or, if no container is set, a plain transform,
 * under m_parent. A null m_parent moves the object to the scene root.
 */
using UnityEngine;

[System.Serializable]
public class ActionSetParent : CustomEvent
{
    [SerializeField] PlayerControllerContainer m_character;
    [SerializeField] Transform m_target;
    [SerializeField] Transform m_parent;

    bool m_routineCompleted;

    protected ActionSetParent() : base()
    {
        isDisplayed = true;
        title = "Action: SetParent";
    }

    public override float Run()
    {
        if (m_character != null)
        {
            NormalPlayerController playerController = m_character.AquirePlayerController();

            // The controller is acquired before this check, and the reparent happens only when the
            // container reports it can acquire and is available.
            if (m_character.CanAquire && m_character.IsAvailable)
            {
                playerController.gameObject.transform.parent = m_parent;
            }
        }
        else if (m_target != null)
        {
            m_target.parent = m_parent;
        }

        return 0.0f;
	}
}
