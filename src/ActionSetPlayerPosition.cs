/*
 * Moves each player in the game session to the marker with the same index. This applies only to
 * slots that are in game, have a controller and have a marker assigned. Owned players with
 * animation input have it reset and disabled first. Screen bounds are switched off before the move
 * and not turned back on here.
 */
using UnityEngine;

[System.Serializable]
public class ActionSetPlayerPosition : CustomEvent
{
    /// <summary>
    /// Index i maps to player slot i; a null entry leaves that player in place.
    /// </summary>
    [SerializeField] Transform[] m_targetPos = new Transform[4];

    protected ActionSetPlayerPosition() : base()
    {
        isDisplayed = true;
        title = "Action: SetPlayerPosition";
    }

    public override float Run()
    {
        // The session is found by scene search on every run.
        GameSession gameSession = FindObjectOfType<GameSession>();
        PlayerSlot slot;

        for (int i = 0; i < m_targetPos.Length; i++)
        {
            slot = gameSession.GetPlayer(i);
            if (slot.SlotState == PlayerSlot.PlayableState.InGame && slot.PlayerController != null && m_targetPos[i] != null)
            {
                if (slot.PlayerController.GetPlayerIsOwner() && slot.PlayerController.GetPlayerInput().AnimationInput())
                {
                    slot.PlayerController.GetPlayerInput().GetAnimateUserInput().ResetAll();
                    slot.PlayerController.GetPlayerInput().EnableAnimationInput(false);
                }
                slot.PlayerController.LimitPlayerInScreenBounds(false);
                slot.PlayerController.transform.position = m_targetPos[i].position;
            }
        }

        isRunning = false;

        return 0.0f;
	}
}
