/*
 * Drives the level-transition screen between stages: it works out which stages are unlocked, marks
 * every stage up to the next one, walks the players' sprite from the previous stage to the next,
 * and then loads that stage's scene. Start picks the target index, from the save's continue data
 * offline or from the room's "NextLevel" property online, and then calls Init. Init starts the
 * blink, walk and fade-in coroutines. The walk coroutine ends by starting FadeOutScreen, which
 * waits for the network sync when online and then hands the scene name to the loading scene.
 */
using UnityEngine;
using System.Collections;

public class LevelTransitionGUI : MonoBehaviour
{
    #region Public Fields
    public LevelTransitionController controller;

    /// <summary>
    /// Indexed by level value. Entries 6 and 7 are the two EX stages, and each entry carries
    /// isUnlocked, levelSprites and sceneToLoad.
    /// </summary>
    public LevelDetail[] availableStageList;
    /// <summary>
    /// Each entry is the marker for one stage; the entry at the target index becomes the blinking
    /// selector. stageLabelList must be at least as long, because Init indexes both arrays with the
    /// same loop counter.
    /// </summary>
    public GameObject[] selectedStageList;
    public tk2dTextMesh[] stageLabelList;
    /// <summary>
    /// The sprite is placed at the position for index-1 and then walks to the position for the
    /// target index.
    /// </summary>
    public GameObject[] playerPosList;
    public GameObject playersSprite;
    public GameObject[] lockedStage7Icons;
    public GameObject[] lockedStage8Icons;
    /// <summary>
    /// Holds one animator for each of the four player slots that Init loops over.
    /// </summary>
    public tk2dSpriteAnimator[] animatedMinis;

    [Header("Audios")]
    public AudioSource sndSelect;
    public AudioSource sndMove;
    public AudioSource bgm;

    [Header("Fade Obj")]
    public tk2dSprite fadeObj;

    [Header("Misc")]
    public tk2dTextMesh animatedLoadingTxt;
    #endregion

    #region Private Fields
    private bool m_selectorEnabled;
    private GameObject m_selector;
    /// <summary>
    /// Counts down each frame in BlinkSelector, and RefreshHUD resets it to 0.5 seconds.
    /// </summary>
    private float m_remainingBlinkTime;
    #endregion

    #region Public Fields
    /// <summary>
    /// Used as the stage index into every array here and, through a cast, as the GameState.Level
    /// sent to analytics and the network manager.
    /// </summary>
    public int m_curSelectedIdx;
    #endregion

    #region  Private Fields

    GameSession m_gameSession;
    NetworkEventManager m_networkEventManager;

    #endregion

    #region Private Methods
    void Awake()
    {
        // The fade sprite starts out covering the screen so the scene is hidden until FadeInScreen
        // finishes.
        fadeObj.gameObject.SetActive(true);

        // Input stays blocked for the whole screen, because the transition plays without player
        // input.
        GUIState.IsAllInputBlocked = true;
    }

	// Use this for initialization
	void Start ()
    {
        SaveData mainData = PlatformEnvironment.GetAppOwnerSaveData();

        if(mainData != null)
        {
            GameState.Level maxLevel = GameState.Level.None;
            if (GameState.isOnline)
            {
                // The master client writes this room property in the lobby from its own save, so
                // every client shows the same progress.
                maxLevel = (GameState.Level)PhotonNetwork.room.customProperties["LastLevelUnlock"];
            }
            else
            {
                maxLevel = mainData.GetStageProgressForDifficulty(GameState.currentDifficulty);
            }

            // Stages up to the unlocked maximum are flagged as unlocked, and the later ones are
            // drawn at 30% alpha. Indices 6 and 7 are handled separately below.
            for (GameState.Level level = GameState.Level.Level1; (int)level <= 5; level++)
            {
                if (level <= maxLevel)
                {
                    availableStageList[(int)level].isUnlocked = true;
                }
                else
                {
                    //disable sprites on locked level
                    for (int i = 0; i < availableStageList[(int)level].levelSprites.Length; i++)
                    {
                        availableStageList[(int)level].levelSprites[i].color = new Color(1f, 1f, 1f, 0.3f);
                    }
                }
            }

            //unlockedEX1 and 2
            availableStageList[6].isUnlocked = mainData.IsLevelEX1Unlocked();
            // The EX stages always use the local save, even online.
            availableStageList[7].isUnlocked = mainData.IsLevelEX2Unlocked();

            // Once a stage is unlocked, its lock icons are hidden.
            if (availableStageList[6].isUnlocked)
            {
                for (int i = 0; i < lockedStage7Icons.Length; i++)
                    lockedStage7Icons[i].SetActive(false);
            }

            if (availableStageList[7].isUnlocked)
            {
                for (int i = 0; i < lockedStage8Icons.Length; i++)
                    lockedStage8Icons[i].SetActive(false);
            }
        }

        m_networkEventManager = FindObjectOfType<NetworkEventManager>();

		if (!GameState.isOnline)
		{
            //in the story mode we will start with the player pos of the last level he completed!
            m_curSelectedIdx = (int)PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().InStage;
            // Offline, the index comes from the continue data, so the walk starts at the stage
            // before the one being continued.
            Init();
        }
        else
        {
            Debug.Log("Preparing to Sync LevelTransition...");
            // Setting this state tells the network manager that every client is on this screen.
            m_networkEventManager.CurrentOnlineGameState = NetworkEventManager.OnlineGameState.LevelTransition;
            ExitGames.Client.Photon.Hashtable roomProperties = PhotonNetwork.room.customProperties;
            GameState.Level nextLevel = GameState.Level.Level1;
            // If the room has no "NextLevel" property, the target defaults to Level1.
            if (roomProperties.ContainsKey("NextLevel"))
            {
                nextLevel = (GameState.Level)roomProperties["NextLevel"];
            }

            int nextIdx = (int)nextLevel;
            // The index must be valid for all four arrays, since Init and the walk index each of
            // them. Any other value falls back to Level1.
            if (nextIdx >= 0 && nextIdx < selectedStageList.Length && nextIdx < stageLabelList.Length
                && nextIdx < playerPosList.Length && nextIdx < availableStageList.Length)
            {
                m_curSelectedIdx = nextIdx;
            }
            else
            {
                m_curSelectedIdx = (int)GameState.Level.Level1;
            }
            Init();
        }
	}


    private void Init()
    {
        // The selector is the target stage's marker. BlinkSelector then switches it on and off.
        m_selector = selectedStageList[m_curSelectedIdx];
        for(int i = 0;i < selectedStageList.Length; ++i)
        {
            // Markers and labels are shown for every stage up to and including the target. For
            // example, with index 3, entries 0 to 3 are shown and the rest are hidden.
            selectedStageList[i].gameObject.SetActive(i <= m_curSelectedIdx);
            stageLabelList[i].gameObject.SetActive(i <= m_curSelectedIdx);
        }
        m_selectorEnabled = true;
        RefreshHUD();

        // At index 0 there is no earlier position, so the sprite stays where the scene placed it.
        if(m_curSelectedIdx > 0)
            playersSprite.transform.position = playerPosList[m_curSelectedIdx-1].transform.position;

        m_gameSession = FindObjectOfType<GameSession>();

        //################### this will be used when waiting for the player input ###################
        StartCoroutine(BlinkSelector());

        //################### animation code ###################
        StartCoroutine(AnimateLevelTransition());

        //################### code to show the players icons ###################
        //Loop over 4 players and show the icon of each one in game
        for (int i = 0; i < 4; ++i)
        {
            // Slots that are in the game play an animation clip named after the chosen character's
            // ID; other slots hide their mini.
            if (m_gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
            {
                animatedMinis[i].Play(m_gameSession.GetPlayer(i).ChosenCharacter.characterID.ToString());
            }
            else
            {
                animatedMinis[i].gameObject.SetActive(false);
            }
        }

        //################### lastly, fade in the screen ###################
        StartCoroutine(FadeInScreen());
    }

	void RefreshHUD()
    {
		m_selector.SetActive(m_selectorEnabled);
		// Resetting the timer here means each toggle in BlinkSelector starts another half-second
		// interval.
		m_remainingBlinkTime = 0.5f;
    }

    private IEnumerator AnimateLevelTransition()
    {
        float timeToTransition = 2f;
        Transform curPos = playersSprite.transform;
        Transform targetPos = playerPosList[m_curSelectedIdx].transform;

        float dir = 1f;

        // Targets 3 and 4 flip the sprite horizontally with a negative x scale, and every other
        // index faces it right. This is presumably the direction the walk goes on the map.
        switch(m_curSelectedIdx)
        {
            case 0: case 1: case 2:
                dir = 1f;
                break;
            case 3: case 4:
                dir = -1f;
                break;
            default:
                dir = 1f;
                break;
        }

        curPos.localScale = new Vector3(dir, 1f, 1f);

         //waits a few seconds for the animation
        while (timeToTransition > 0)
        {
            // The sprite waits about two seconds of frame time before it moves.
            yield return null;

            timeToTransition -= Time.deltaTime;
        }

        Vector3 startPos = curPos.position;
        // The step is fixed from the frame after the wait, so the per-frame distance stays
        // constant after that. For example, at 60 fps it is 70 × 0.0167 ≈ 1.17 units per frame.
        float step = 70f * Time.deltaTime;

        // The loop ends when the sprite is within 1 unit, because the squared distance is compared
        // against 1. The next line then snaps it exactly onto the target.
        while ((targetPos.position - curPos.position).sqrMagnitude > 1f)
        {
            curPos.position = Vector3.MoveTowards(curPos.position, targetPos.position, step);
            yield return null;
        }
        
        curPos.position = targetPos.position;//make sure the pos is exact

        //stays a few seconds after the moving until changing the scene
        timeToTransition = 3f;
        while (timeToTransition > 0)
        {
            yield return null;

            timeToTransition -= Time.deltaTime;
        }

        //the audioplayer always exists in here because there is no cutscene in between the level transition and another level
        if (AudioPlayerMenus.Instance != null)
        {
            // The menu audio player is destroyed before leaving, so the menu music stops before
            // the level loads.
            Destroy(AudioPlayerMenus.Instance.gameObject);
        }

        // The walk coroutine's final step starts the fade-out and scene change.
        StartCoroutine(FadeOutScreen());
    }

    private IEnumerator BlinkSelector()
    {
		while (true)
		{
			// The selector toggles whenever the half-second timer runs out, so it blinks for as
			// long as this object lives.
			if(m_remainingBlinkTime < 0f)
			{
				m_selectorEnabled = !m_selectorEnabled;
				RefreshHUD();
			}

			yield return null;
			m_remainingBlinkTime -= Time.deltaTime;
		}
    }


    private IEnumerator FadeInScreen()
    {
        // The fade sprite is only deactivated after the 0.4-second fade-in has finished.
        yield return StartCoroutine(GUIState.QuickFadeInScreen(fadeObj, 0.4f));
        fadeObj.gameObject.SetActive(false);
    }

	private IEnumerator FadeOutScreen()
	{
        GUIState.IsAllInputBlocked = true;
        // This shows the loading text's parent object and animates the text while the screen fades
        // out over 0.2 seconds.
        animatedLoadingTxt.transform.parent.gameObject.SetActive(true);
        StartCoroutine(GUIState.AnimateLoadingText(animatedLoadingTxt));

        fadeObj.gameObject.SetActive(true);
        yield return StartCoroutine(GUIState.QuickFadeOutScreen(fadeObj, 0.2f));

        if (GameState.isOnline)
        {
            StartCoroutine(m_networkEventManager.StartSyncState());
            // Online, the coroutine waits first for the sync to finish and then for it to be
            // released. This keeps every client on this screen until all of them are ready.
            while (!m_networkEventManager.IsSyncDone)
            {
                yield return null;
            }

            m_networkEventManager.ResetSyncGameplay();

            while (!m_networkEventManager.IsSyncReleased)
            {
                yield return null;
            }

            // The network manager is told which level is being entered before the scene changes.
            m_networkEventManager.CurrentLevel = (GameState.Level)m_curSelectedIdx;
        }

        GoogleAnalyticsHelper.LogEvent("NextLevel", ((GameState.Level)m_curSelectedIdx).ToString(), 0);
        // The loading scene reads this static name to know which stage scene to load next.
        TempLoadAsync.LevelName = availableStageList[m_curSelectedIdx].sceneToLoad;
        PhotonNetwork.LoadLevel("LoadingAsync");
	}
    #endregion
}
