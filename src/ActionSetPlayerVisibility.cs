/*
 * Shows or hides the player acquired from the container by toggling its game object's active
 * state, finishing in one call.
 */
using UnityEngine;

[System.Serializable]
public class ActionSetPlayerVisibility : CustomEvent
{
    [SerializeField] PlayerControllerContainer m_character;
    [SerializeField] bool isVisible;

    protected ActionSetPlayerVisibility() : base()
    {
        isDisplayed = true;
        title = "Action: SetPlayerVisibility";
    }

    public override float Run()
    {
        NormalPlayerController playerController = m_character.AquirePlayerController();
        // Nothing happens if no controller could be acquired.
        if (playerController != null)
        {
            playerController.gameObject.SetActive(isVisible);
        }

        isRunning = false;

        return 0.0f;
	}
}
