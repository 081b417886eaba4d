/*
 * Detaches each in-game player's death handler, then loads the configured scene synchronously and
 * finishes in a single Run call.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class ActionLoadLevel : CustomEvent
{
	[SerializeField]
	private string m_loadLevel;


	protected ActionLoadLevel()
	{
		this.isDisplayed = true;
		title = "Action: LoadLevel";
	}
	
	override public float Run()
	{
        GameSession session = GameObject.FindObjectOfType<GameSession>();

        if (session != null)
        {
            // Checks all four player slots; slots that are not InGame are skipped.
            for (int pl = 0; pl < 4; pl++)
            {
                if (session.GetPlayer(pl).SlotState == PlayerSlot.PlayableState.InGame)
                {
                    session.GetPlayer(pl).PlayerController.DEAD -= session.GetPlayer(pl).OnPlayerDead;
                }
            }
        }

        // An empty or null name becomes "Splashes" and stays stored in the field for later runs.
        if (string.IsNullOrEmpty(m_loadLevel))
        {
            m_loadLevel = "Splashes";
        }
				
		SceneManager.LoadScene(m_loadLevel);

		isRunning = false;

		return 0;
	}
}
