/*
 * Spawns one enemy at a spawn container during an action list, picking the enemy by the current
 * difficulty. Run starts the InstantiateEnemies coroutine on the stage controller on its first
 * call, and clears isRunning once that routine sets m_routineCompleted. When online, the routine
 * waits for the spawned object's Photon view ID and then for a state sync before it finishes. In
 * both modes it ends by storing the controller in SpawnPosition.playerController.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class ActionInstantiateCharacter : AC.Action 
{
	public 
		StageController stageController;

	private NormalPlayerController character = null;

	public
		PlayerControllerContainer SpawnPosition;

	public
		PlayableCharacter list_enemies_easy;

	public
		PlayableCharacter list_enemies_normal;

	public
		PlayableCharacter list_enemies_hard;

	public
		PlayableCharacter list_enemies_elite;

	/// <summary>
	/// Passed to SetInEvent on the spawned controller in SetupCharacter.
	/// </summary>
	[SerializeField]
	private bool m_setInEvent = true;

	[SerializeField]
	private bool m_limitInGamePlayLane;

	private bool m_routineCompleted = false;

	public ActionInstantiateCharacter()
	{
		this.isDisplayed = true;
		title = "Action: Instantiate Character";
	}

	/// <summary>
	/// Always returns 0; callers see completion through isRunning. The first call (isRunning false)
	/// resets the completion flag and starts the coroutine; each later call only checks whether the
	/// coroutine has finished.
	/// </summary>
	override public float Run()
	{
		if (!isRunning)
		{
            m_routineCompleted = false;
			isRunning = true;

            stageController.StartCoroutine(InstantiateEnemies());
        }

        if (m_routineCompleted)
        {
            isRunning = false;
        }

        return 0;
	}

    private IEnumerator InstantiateEnemies()
    {
        NormalPlayerController characterObj = null;
        NetworkEventManager netEvtMgr = GameObject.FindObjectOfType<NetworkEventManager>();

        // Easy is the default, so EASY and any difficulty not listed in the switch use
        // list_enemies_easy.
        PlayableCharacter plyctrl = list_enemies_easy;

        switch (GameState.currentDifficulty)
        {
            case GameState.Game_Difficulty.NORMAL:  plyctrl = list_enemies_normal; break;
            case GameState.Game_Difficulty.HARD:    plyctrl = list_enemies_hard; break;
            case GameState.Game_Difficulty.ELITE:   plyctrl = list_enemies_elite; break;
        }

        int enemyCreatedViewID = -1;

        // The callback receives the spawned Enemy, and a null result leaves characterObj null. On
        // a non-null result it configures the character and, when online, broadcasts the
        // character's view ID through the network event manager.
        stageController.InstantiateEnemy(plyctrl, SpawnPosition.transform.position, (Enemy enemyCreated) =>
        {
            if (enemyCreated != null)
            {
                characterObj = enemyCreated.gameObject.GetComponent<NormalPlayerController>();
                SetupCharacter(characterObj);

                if (GameState.isOnline)
                {
                    PhotonView photonView = characterObj.gameObject.GetComponent<PhotonView>();
                    netEvtMgr.RPCSendPhotonViewID(photonView.viewID);
                }
            }
        });

        if (GameState.isOnline)
        {
            // Polls once per frame until the manager holds a view ID above zero, and takes that
            // value as this enemy's ID.
            while (netEvtMgr.LastPhotonViewIDCreated <= 0)
            {
                yield return null;
            }

            enemyCreatedViewID = netEvtMgr.LastPhotonViewIDCreated;
            netEvtMgr.ResetLastPhotonViewIDCreated();

            // Finds the local controller whose Photon view has the received ID; if none matches,
            // characterObj keeps the value set by the callback, or null.
            NormalPlayerController[] player_Controllers = FindObjectsOfType<NormalPlayerController>();

            for (int pl = 0; pl < player_Controllers.Length; pl++)
            {
                if (player_Controllers[pl].GetPhotonView().viewID == enemyCreatedViewID)
                {
                    characterObj = player_Controllers[pl];
                    break;
                }
            }

            // Non-master clients apply SetupCharacter to the controller matched by view ID; on the
            // master client the setup done in the callback stands.
            if (!PhotonNetwork.isMasterClient)
            {
                SetupCharacter(characterObj);
            }

            // The sync runs as its own coroutine on the stage controller, and this routine polls
            // IsSyncDone each frame before resetting the sync state.
            stageController.StartCoroutine(netEvtMgr.StartSyncState());

            while (!netEvtMgr.IsSyncDone)
            {
                yield return null;
            }

            netEvtMgr.ResetSyncGameplay();
        }

        // Reached in both modes, so the action only reports finished after the container holds the
        // controller.
        SpawnPosition.playerController = characterObj;
        m_routineCompleted = true;
    }

    /// <summary>
    /// Locks player input, applies the lane limit and the event flag, and parents the controller to
    /// the spawn container at local position zero, so it sits exactly on the spawn point and moves
    /// with it.
    /// </summary>
    private void SetupCharacter(NormalPlayerController characterObj)
    {
        characterObj.LimitPlayerInGamePlayLane(m_limitInGamePlayLane);
        characterObj.GetPlayerInput().InputLocked(true);

        characterObj.transform.parent = SpawnPosition.transform;
        characterObj.transform.localPosition = Vector3.zero;

        characterObj.SetInEvent(m_setInEvent);
    }
}
