/*
 * Forces a facing direction on a player acquired from a container, on a directly referenced player
 * controller, or on both, and finishes in one call.
 */
using UnityEngine;

[System.Serializable]
public class ActionSetPlayerLookDirection : CustomEvent
{
    [SerializeField] PlayerControllerContainer m_character;
    [SerializeField] PlayerController m_characterController;
    [SerializeField] bool orientationIsRight;

    protected ActionSetPlayerLookDirection() : base()
    {
        isDisplayed = true;
        title = "Action: SetPlayerLookDirection";
    }

    public override float Run()
    {
        if(m_character != null)
        {
            NormalPlayerController playerController = m_character.AquirePlayerController();

            if (m_character.CanAquire && m_character.IsAvailable)
            {
                playerController.ForceOrientation(orientationIsRight);
            }
        }

        // Checked separately from the container, so when both are set each receives the same
        // orientation.
        if(m_characterController != null)
        {
            m_characterController.ForceOrientation(orientationIsRight);
        }
        
        isRunning = false;

        return 0.0f;
	}
}
