/*
 * Spawns enemy waves once triggered. The wave starts through the inherited range check or through
 * StartWave; both reach InRange, which asks StageController for permission, raises WaveStarted and
 * starts the WaveProcessor coroutine. On every unpaused frame, TIME waves count down the
 * difficulty's wave time while topping up enemies, and finish once time is out and no enemies
 * remain. BOSS waves spawn a batch only after CallEnemies and end only through an outside call to
 * FinishWave. EnemiesCreation chooses counts and lists by player count from the difficulty's
 * WaveConfig, cycles through the characters, and tracks pending spawns in i_instantiateCount.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Wave : EventTrigger
{
    //Wave type
    public enum WAVE_TYPE { TIME, BOSS }
;
    //Functions
    public System.Action<Wave> WaveStarted;
    public System.Action<Wave> WaveEnded;

    [Header("Spawn Points")]
    public List<GameObject> list_spawnPoint = new List<GameObject>();

    [Header("Wave ID")]
    public int i_id;

    //Wave
    [Header("Type")]
    public WAVE_TYPE enum_type;

	
	//References
	[Header("References")]
	public StageController stageController_stageController = null;

    [Header("Waves Limits")]
    public GameObject go_leftWaveLimit;
    public GameObject go_rightWaveLimit;

    //Waves config
    [Header("Easy")]
    public WaveConfig     waveConfig_easy;
    [Header("Normal")]
    public WaveConfig     waveConfig_normal;
    [Header("Hard")]
    public WaveConfig     waveConfig_hard;
    [Header("Elite")]
    public WaveConfig     waveConfig_elite;


    //Enemies creation
    public int i_maxInstantiate = 10;

    /// <summary>
    /// Round-robin position in the current character list, kept across calls and wrapped to 0 when
    /// it runs past the end.
    /// </summary>
    private int i_currentEnemyCreationIndex;
    /// <summary>
    /// Remaining seconds for TIME waves, loaded in Awake from the difficulty's config.
    /// </summary>
    private float f_currentTime;

    //Wave
    private bool b_waveStarted;
    /// <summary>
    /// Set by FinishWave; not read anywhere in this class.
    /// </summary>
    private bool b_waveEnded;

    /// <summary>
    /// Spawn requests whose callback has not yet reported a non-null result; subtracted from each
    /// batch size.
    /// </summary>
    private int i_instantiateCount;

    /// <summary>
    /// One-shot request consumed by the next BOSS frame.
    /// </summary>
    private bool b_callEnemies;

    /// <summary>
    /// Raised last in FinishWave, after the stage controller and WaveEnded.
    /// </summary>
    public event DynamicLevelObject.SimpleEvent OnFinish;

    /// <summary>
    /// Calls InRange directly, so b_authorizeTest stays true. If the range check later fires,
    /// Interact reaches InRange again and the b_waveStarted guard ignores it.
    /// </summary>
    public void StartWave()
    {
        InRange();
    }

    /// <summary>
    /// The timer reads the difficulty current at Awake; a later difficulty change or ForceLists
    /// call leaves it unchanged.
    /// </summary>
    void Awake()
    {
        //Set time
        f_currentTime = GetCurrentWaveConfig().f_waveTime;

        if (stageController_stageController == null)
        {
            stageController_stageController = FindObjectOfType<StageController>();
        }
    }

    public override void InRange()
    {
        // The b_waveStarted guard lets only one coroutine run. A refusal from the stage controller
        // returns before the flag is set, so a later call can retry. With no stage controller the
        // wave still starts, but the coroutine exits on its first pass.
        if (!b_waveStarted)
        {
            if (stageController_stageController != null)
            {
                if (!stageController_stageController.WaveStarted(this, EnableCheats.IgnoreWavesWithIDLessThan))
                {
                    return;
                }
            }

            //New wave
            b_waveStarted = true;

            if (WaveStarted != null)
            {
                WaveStarted(this);
            }

            StartCoroutine(WaveProcessor());
        }
    }

    //Update
    IEnumerator WaveProcessor()
    {
        //Check
        if (list_spawnPoint == null)
        {
            yield break;
        }

        if (list_spawnPoint.Count == 0)
        {
            yield break;
        }

        while (true)
        {
            if (stageController_stageController == null)
            {
                yield break;
            }

            // While paused, the loop waits a frame and skips the rest of its body.
            if (StageController.IsGamePaused || StageController.SpecialInAction )
            {
                yield return null;
                continue;
            }

            //Find out what type of wave this is, to see how it needs to be updated
            switch (enum_type)
            {
                case WAVE_TYPE.TIME:
                    {
                        // Example: with 0.03 s left and a deltaTime of 0.05, the time clamps to 0
                        // and enemies are still created that frame. The wave ends on a frame when
                        // the enemy list is empty.
                        if (f_currentTime > 0)
                        {
                            f_currentTime -= Time.deltaTime;

                            if (f_currentTime < 0)
                            {
                                f_currentTime = 0;
                            }

                            EnemiesCreation();
                        }

                        //Check end
                        if ((stageController_stageController.GetEnemyList().Count == 0) && (f_currentTime <= 0f))
                        {
                            // Stops the coroutine right after finishing, so FinishWave runs once
                            // from here.
                            FinishWave();
                            yield break;
                        }
                        break;
                    }

                case WAVE_TYPE.BOSS:
                    {
                        // Clears the request before spawning, so each CallEnemies yields one
                        // batch.
                        if (b_callEnemies)
                        {
                            b_callEnemies = false;
                            EnemiesCreation();
                        }
                        break;
                    }
            }

            // Waits one frame before the next tick.
            yield return null;
        }
    }

    private void EnemiesCreation()
    {
        // Inside a network room only the master client spawns; with no room, any client spawns.
        if ((!PhotonNetwork.isMasterClient) && (PhotonNetwork.room != null))
        {
            return;
        }

        //Check
        if (list_spawnPoint == null)
        {
            return;
        }

        if (list_spawnPoint.Count == 0)
        {
            return;
        }


        int iNumberOfEnemiesInScene = 0;
        List<PlayableCharacter> characterList = new List<PlayableCharacter>();
        List<PlayableCharacter> sporadicEnemyList = new List<PlayableCharacter>();

        WaveConfig currentConfig = GetCurrentWaveConfig();

		// Player counts other than 1-4 leave the cap at 0 and the lists empty, so the cap check
		// below returns at once.
		switch(stageController_stageController.GetPlayers().Count)
		{
		case 1:
			{
				iNumberOfEnemiesInScene = currentConfig.i_maxEnemiesInSceneFor1Player;
				characterList = currentConfig.list_enemiesFor1Player;
				sporadicEnemyList = currentConfig.list_sporadicEnemiesFor1Player;
				break;
			}

		case 2:
			{
				iNumberOfEnemiesInScene = currentConfig.i_maxEnemiesInSceneFor2Player;
				characterList = currentConfig.list_enemiesFor2Player;
				sporadicEnemyList = currentConfig.list_sporadicEnemiesFor2Player;
				break;
			}

		case 3:
			{
				iNumberOfEnemiesInScene = currentConfig.i_maxEnemiesInSceneFor3Player;
				characterList = currentConfig.list_enemiesFor3Player;
				sporadicEnemyList = currentConfig.list_sporadicEnemiesFor3Player;
				break;
			}

		case 4:
			{
				iNumberOfEnemiesInScene = currentConfig.i_maxEnemiesInSceneFor4Player;
				characterList = currentConfig.list_enemiesFor4Player;
				sporadicEnemyList = currentConfig.list_sporadicEnemiesFor4Player;
				break;
			}
		}

     

        if (stageController_stageController.GetEnemyList().Count >= iNumberOfEnemiesInScene)
        {
            return;
        }

        if ((characterList == null) || (characterList.Count == 0))
        {
            return;
        }

        
        // Example: a cap of 6, 2 enemies in the scene and 1 pending gives 3. The result is clamped
        // to 0..i_maxInstantiate (default 10).
        int iNumberToCreate = iNumberOfEnemiesInScene - stageController_stageController.GetEnemyList().Count;
        iNumberToCreate -= i_instantiateCount;

        iNumberToCreate = Mathf.Clamp(iNumberToCreate, 0, i_maxInstantiate);

        if (i_currentEnemyCreationIndex >= characterList.Count)
        {
            i_currentEnemyCreationIndex = 0;
        }

        for (int i = 0; i < iNumberToCreate; ++i)
        {
            if (i_currentEnemyCreationIndex >= characterList.Count)
            {
                i_currentEnemyCreationIndex = 0;
            }

            // Advances past characters whose id matches an enemy already in the scene, wrapping at
            // the end. It stops at the first unused character or after a full lap; after a full
            // lap the starting index is used even though it repeats. Example: with list A, B, C, A
            // in the scene and the index at 0, B is chosen.
            int prevEnemyCreated = i_currentEnemyCreationIndex;
            while (true)
            {
                bool enemyCreated = true;
                foreach (PlayerController currentEnemy in stageController_stageController.GetEnemyList())
                {
                    if (currentEnemy is NormalPlayerController)
                    {
                        NormalPlayerController normalPlayerEnemy = (NormalPlayerController)currentEnemy;
                        if (normalPlayerEnemy.i_characterID == characterList[i_currentEnemyCreationIndex].characterID)
                        {
                            enemyCreated = false;
                            i_currentEnemyCreationIndex++;
                            break;
                        }
                    }
                }

                if (i_currentEnemyCreationIndex >= characterList.Count)
                {
                    i_currentEnemyCreationIndex = 0;
                }

                if (enemyCreated == true)
                {
                    break;
                }

                if (i_currentEnemyCreationIndex == prevEnemyCreated)
                {
                    break;
                }
            }

            //Take spawn
            GameObject goSpawn = null;

            // Picks a random spawn point. A null entry skips this spawn, but the index still
            // advances below.
            int iRandomSpawn = Random.Range(0, list_spawnPoint.Count);

            goSpawn = list_spawnPoint[iRandomSpawn];

            if (goSpawn != null)
            {
                i_instantiateCount++;

                PlayableCharacter characterToCreate = characterList[i_currentEnemyCreationIndex];

                if (sporadicEnemyList.Count > 0)
                {
                    // Random.Range with floats includes both ends. With f_sporadicPerc = 0.2,
                    // about one spawn in five is replaced by a random sporadic enemy.
                    bool useSporadicEnemies = Random.Range(0f, 1f) <= currentConfig.f_sporadicPerc ? true : false;

                    if (useSporadicEnemies == true)
                    {
                        characterToCreate = sporadicEnemyList[Random.Range(0, sporadicEnemyList.Count)];
                    }
                }

                // The callback lowers the pending count only for a non-null result; otherwise the
                // count stays raised and reduces later batches.
                stageController_stageController.InstantiateEnemy(characterToCreate,
                goSpawn.transform.position, (x) => { if (x != null) i_instantiateCount--; });
            }
            // Moves to the next character so the following spawn starts from a different one.
            i_currentEnemyCreationIndex++;
        }
    }

    /// <summary>
    /// Same player-count choice as EnemiesCreation; returns 0 for counts outside 1-4.
    /// </summary>
    public int GetMaxEnemiesAttack()
    {
        int iNumberOfEnemiesToAttack = 0;

        switch (stageController_stageController.GetPlayers().Count)
        {
            case 1:
                {
                    iNumberOfEnemiesToAttack = GetCurrentWaveConfig().i_maxEnemiesAttackFor1Player;
                    break;
                }

            case 2:
                {
                    iNumberOfEnemiesToAttack = GetCurrentWaveConfig().i_maxEnemiesAttackFor2Player;
                    break;
                }

            case 3:
                {
                    iNumberOfEnemiesToAttack = GetCurrentWaveConfig().i_maxEnemiesAttackFor3Player;
                    break;
                }

            case 4:
                {
                    iNumberOfEnemiesToAttack = GetCurrentWaveConfig().i_maxEnemiesAttackFor4Player;
                    break;
                }
        }

        return iNumberOfEnemiesToAttack;
    }

    /// <summary>
    /// Falls back to 0 when go_leftWaveLimit is unset; GetRightLimit does the same for the right
    /// limit.
    /// </summary>
    public float GetLeftLimit()
    {
        float f_leftLimit = 0;

        if (go_leftWaveLimit != null)
        {
            f_leftLimit = go_leftWaveLimit.transform.position.x;
        }

        return f_leftLimit;
    }

    public float GetRightLimit()
    {
        float f_rightLimit = 0;

        if (go_rightWaveLimit != null)
        {
            f_rightLimit = go_rightWaveLimit.transform.position.x;
        }

        return f_rightLimit;
    }

    /// <summary>
    /// Only sets the flag; the coroutine spawns on its next unpaused BOSS frame.
    /// </summary>
    public void CallEnemies()
    {
        b_callEnemies = true;
    }

    //Wave
    public void FinishWave()
    {
        //Stop timer
        f_currentTime = 0;

        // Zeroing the timer first means a TIME wave's coroutine sees its time as spent.
        b_waveEnded = true;

        // Notifies the stage controller before the WaveEnded subscribers and OnFinish.
        if (stageController_stageController != null)
        {
            stageController_stageController.WaveEnded( this);
        }

        if (WaveEnded != null)
        {
            WaveEnded(this);
        }

        if( OnFinish != null )
        {
            OnFinish();
        }
    }

    /// <summary>
    /// Maps each difficulty to its config, with IZZY using waveConfig_easy. The freshly constructed
    /// config is returned only for a value outside the four cases.
    /// </summary>
    public WaveConfig GetCurrentWaveConfig()
    {
        WaveConfig wave = new WaveConfig();

        switch( GameState.currentDifficulty )
        {
            case GameState.Game_Difficulty.IZZY:
                wave = waveConfig_easy;
                break;
            case GameState.Game_Difficulty.NORMAL:
                wave = waveConfig_normal;
                break;
            case GameState.Game_Difficulty.HARD:
                wave = waveConfig_hard;
                break;
            case GameState.Game_Difficulty.ELITE:
                wave = waveConfig_elite;
                break;
        }

        return wave;
    }

    /// <summary>
    /// Forces the diff list to be set as one insteaed of configurable
    /// by difficulty. This is for "Game Test" levels.
    /// </summary>
    public void ForceLists( WaveConfig config )
    {
        // All four difficulties get the same config, so GetCurrentWaveConfig returns it whatever
        // the difficulty.
        waveConfig_easy = config;
        waveConfig_normal = config;
        waveConfig_hard = config;
        waveConfig_elite = config;
    }

    /// <summary>
    /// At each spawn point, draws a half-transparent red sphere of radius 10 and a yellow cross of
    /// arm 13. Blue markers and a cyan connector for the wave limits are drawn only when both
    /// limits are set.
    /// </summary>
    public override void OnDrawGizmos()
    {
        base.OnDrawGizmos();

        foreach (GameObject spawnPoint in list_spawnPoint)
        {
            Gizmos.color = new Color(1, 0, 0, 0.5f);
            Gizmos.DrawSphere(spawnPoint.transform.position, 10);
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(spawnPoint.transform.position, spawnPoint.transform.position + new Vector3(13, 0, 0));
            Gizmos.DrawLine(spawnPoint.transform.position, spawnPoint.transform.position + new Vector3(-13, 0, 0));
            Gizmos.DrawLine(spawnPoint.transform.position, spawnPoint.transform.position + new Vector3(0, 13, 0));
            Gizmos.DrawLine(spawnPoint.transform.position, spawnPoint.transform.position + new Vector3(0, -13, 0));
        }

        if ((go_leftWaveLimit != null) && (go_rightWaveLimit != null))
        {
            Gizmos.color = Color.blue;
            Vector3 up = new Vector3(0, 13, 0);
            Vector3 down = new Vector3(0, -13, 0);

            Gizmos.DrawLine(go_leftWaveLimit.transform.position, go_leftWaveLimit.transform.position + up);
            Gizmos.DrawLine(go_leftWaveLimit.transform.position, go_leftWaveLimit.transform.position + down);

            Gizmos.DrawLine(go_rightWaveLimit.transform.position, go_rightWaveLimit.transform.position + up);
            Gizmos.DrawLine(go_rightWaveLimit.transform.position, go_rightWaveLimit.transform.position + down);

            Gizmos.color = Color.cyan;
            Gizmos.DrawLine(go_leftWaveLimit.transform.position, go_rightWaveLimit.transform.position);
        }
    }
}
