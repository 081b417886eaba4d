/*
 * Detaches each in-game player's death handler, then stores the target scene name in
 * TempLoadAsync.LevelName and loads the "LoadingAsync" scene instead of the target itself,
 * finishing in one Run call.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class ActionLoadLevelAsync : CustomEvent
{
	[SerializeField]
	private string m_loadLevel;

	
	protected ActionLoadLevelAsync()
	{
		this.isDisplayed = true;
		title = "Action: LoadLevelAsync";
	}
	
	override public float Run()
	{
        GameSession session = GameObject.FindObjectOfType<GameSession>();

        if (session != null)
        {
            for (int pl = 0; pl < 4; pl++)
            {
                if (session.GetPlayer(pl).SlotState == PlayerSlot.PlayableState.InGame)
                {
                    session.GetPlayer(pl).PlayerController.DEAD -= session.GetPlayer(pl).OnPlayerDead;
                }
            }
        }

        // Null or empty names fall back to "Splashes", and the fallback is kept in the field.
        if (string.IsNullOrEmpty(m_loadLevel))
        {
            m_loadLevel = "Splashes";
        }

        // Must be set before the loading scene starts, because the target name travels through
        // this static rather than through the LoadScene call.
        TempLoadAsync.LevelName = m_loadLevel;

        SceneManager.LoadScene("LoadingAsync");

		isRunning = false;

		return 0;
	}
}
