/*
 * Runs the save step between levels. On Start it collects the input of every local in-game player
 * among four session slots and commits each one's save data in turn. It waits for the platform's
 * finished-saving event before moving to the next player, and finally loads the loading scene with
 * NextLevel as the target. OnSaveTaskResult drops the saved player from m_playersList and clears
 * m_currentUser, which releases the wait loop. On a failed save it calls the result callback and
 * holds the loop until ContinueOperation is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Platform;

public class SaveScreenController : MonoBehaviour 
{
	private GameSession m_gameSession;
    /// <summary>
    /// Set on a reported save error; keeps SaveAllData waiting until ContinueOperation clears it.
    /// </summary>
    private bool m_waitDialogDismiss;

    
    private List<IPlatformInput> m_playersList;
    private IPlatformInput m_currentUser;

    private System.Action<IPlatformInput, SaveData.Result> m_resultCallback;

    /// <summary>
    /// Scene that the loading scene should open; it must be set before the save loop finishes,
    /// since SaveAllData calls Contains on it.
    /// </summary>
    public static string NextLevel = null;

    private void Awake()
    {
		m_gameSession = FindObjectOfType<GameSession>();

        PlatformEnvironment.RegisterSaveDataFinishedSavingEvent(OnSaveTaskResult);

        m_playersList = new List<IPlatformInput>(4);

        if(GameState.isOnline)
        {
            NetworkEventManager eventManager = FindObjectOfType<NetworkEventManager>();
            eventManager.CurrentOnlineGameState = NetworkEventManager.OnlineGameState.Loading;
        }
    }

    private void Start()
    {
        StartCoroutine(SaveAllData());
    }

    void OnSaveTaskResult(IPlatformInput aPlayer, SaveData.Result aResult)
    {
        if (aPlayer != null)
        {
            Debug.Log("Player " + (aPlayer.PlayerID + 1) + " - Save result: " + aResult);

            m_currentUser = null;

            m_playersList.Remove(aPlayer);
        }
        else
        {
            Debug.Log("Save result: " + aResult);

            // A result without a player is taken to belong to the player whose save is in
            // progress.
            m_playersList.Remove(m_currentUser);

            m_currentUser = null;
        }

        // TaskIgnored counts as success; only other results reach the callback, and without a
        // callback the loop continues at once.
        if (aResult != SaveData.Result.Success && aResult != SaveData.Result.TaskIgnored)
        {
            if (m_resultCallback != null)
            {
                m_resultCallback(aPlayer, aResult);

                m_waitDialogDismiss = true;
            }
        }
    }

    private IEnumerator SaveAllData()
    {
        m_waitDialogDismiss = false;

        #region SAVE

        // Add all active players data to the save list

		if(m_gameSession != null)
		{
			for(int i = 0; i < 4; ++i)
			{
				// Slots held by a NetworkDummyInput are not saved here.
				if (m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame &&
                        !(m_gameSession.GetPlayer(i).AssignedInput is NetworkDummyInput))
				{
					m_playersList.Add(m_gameSession.GetPlayer(i).AssignedInput);
				}
			}
		}

        Debug.Log("Total to Save: " + m_playersList.Count);

        // Saves all the players in the save list
        while (m_playersList.Count > 0)
        {
            m_currentUser = m_playersList[0];

            PlatformEnvironment.GetSaveDataForPlayerInput(m_currentUser).IncreaseCommitVal();
            
            PlatformEnvironment.CommitSaveData(m_currentUser, false);

            // Both conditions must clear: the result event for this player and, after an error,
            // the dialog dismissal.
            while (m_currentUser != null || m_waitDialogDismiss)
            {
                yield return null;
            }

            yield return null;
        }
        #endregion

        PlatformEnvironment.UnregisterSaveDataFinishedSavingEvent(OnSaveTaskResult);
        yield return new WaitForSeconds(1.0f);

        if(NextLevel.Contains("Level0") && AudioPlayerMenus.Instance != null)
        {
            Destroy( AudioPlayerMenus.Instance.gameObject );
        }

        TempLoadAsync.LevelName = NextLevel;
        PhotonNetwork.LoadLevel("LoadingAsync");
    }

    public void SetResultCallback(System.Action<IPlatformInput, SaveData.Result> aCallback)
    {
        m_resultCallback = aCallback;
    }

    public void ContinueOperation()
    {
        m_waitDialogDismiss = false;
    }
}
