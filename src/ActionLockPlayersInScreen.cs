/*
 * Applies m_lock to both the screen-bounds limit and the gameplay-lane limit of every in-game
 * player that has a controller, finishing in one Run call.
 */
using UnityEngine;

[System.Serializable]
public class ActionLockPlayersInScreen : CustomEvent
{
	[SerializeField]
	private bool m_lock;


	protected ActionLockPlayersInScreen()
	{
		this.isDisplayed = true;
		title = "Action: LockPlayersInScreen";
	}

    override public float Run()
    {
        GameSession session = GameObject.FindObjectOfType<GameSession>();

        // All four slots are checked; slots that are not InGame or have a null controller are
        // skipped.
        for (int pl = 0; pl < 4; pl++)
        {
            if (session.GetPlayer(pl).SlotState == PlayerSlot.PlayableState.InGame &&
                session.GetPlayer(pl).PlayerController != null)
            {
                session.GetPlayer(pl).PlayerController.LimitPlayerInScreenBounds(m_lock);
                session.GetPlayer(pl).PlayerController.LimitPlayerInGamePlayLane(m_lock);
            }
        }

        isRunning = false;

        return 0;
    }
}
