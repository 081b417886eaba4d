/*
 * Decides which scene follows a finished stage and records progress before loading it, all in one
 * Run call. After unhooking death handlers, it unlocks any entered bonus stage in each in-game
 * player's save data and then branches. Online, the next level comes from the room's "NextLevel"
 * property and progress uses the room's "Difficult" value. Offline, it comes from the app owner's
 * continue data and GameState.EnteredBonusStage. Regular levels lead to "ComboShopScene", bonus
 * levels to "LoadingAsync" with TempLoadAsync.LevelName set to "Level07" or "Level08", and
 * remaining cases to "LevelSelectScreen" or "Splashes".
 */
using UnityEngine;
using System.Collections;
using Platform;
using ExitGames.Client.Photon;
using UnityEngine.SceneManagement;

[System.Serializable]
public class ActionLoadLevelSelectionScreen : CustomEvent
{
	protected ActionLoadLevelSelectionScreen()
	{
		this.isDisplayed = true;
		title = "Action: LoadLevelSelectionScreen";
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

        // A bonus stage entered this session is unlocked as an EX level for each in-game player
        // whose save data is not null.
        if (GameState.EnteredBonusStage != GameState.Level.None)
        {
            for (int pl = 0; pl < 4; pl++)
            {
                if (session.GetPlayer(pl).SlotState == PlayerSlot.PlayableState.InGame)
                {
                    SaveData play_data = session.GetPlayer(pl).PlayerSaveData;

                    if (play_data != null)
                    {
                        play_data.UnlockEXLevel(GameState.EnteredBonusStage);
                    }
                }
            }
        }

        if (GameState.isOnline)
        {
            NetworkEventManager mgr = GameObject.FindObjectOfType<NetworkEventManager>();

            GameState.Level nextLevelState = GameState.Level.None;

            IPlatformInput pinput = PlatformEnvironment.GetAppOwnerInput();

            // Room custom properties carry the next level and the difficulty as ints, which are
            // cast back to the enums here. Without a "NextLevel" key, the next level stays None
            // and the "Splashes" branch runs.
            ExitGames.Client.Photon.Hashtable roomProperties = PhotonNetwork.room.customProperties;

            if (roomProperties.ContainsKey("NextLevel"))
            {
                nextLevelState = (GameState.Level)((int)roomProperties["NextLevel"]);
            }

            // The two bonus levels map to fixed scene names that the async loader picks up.
            if (nextLevelState == GameState.Level.LevelEX1)
            {
                TempLoadAsync.LevelName = "Level07";

                nextLevelState = GameState.Level.LevelEX1;
            }
            else if (nextLevelState == GameState.Level.LevelEX2)
            {
                TempLoadAsync.LevelName = "Level08";

                nextLevelState = GameState.Level.LevelEX2;
            }

            if (nextLevelState != GameState.Level.None)
            {
                // Progress is handled only when the level just played is Level5 or earlier, or one
                // of the two bonus levels. Any other current level logs an error and returns to
                // "Splashes".
                if (mgr.CurrentLevel <= GameState.Level.Level5 ||
                    mgr.CurrentLevel == GameState.Level.LevelEX1 ||
                    mgr.CurrentLevel == GameState.Level.LevelEX2)
                {
                    GameState.Game_Difficulty diff = (GameState.Game_Difficulty)((int)roomProperties["Difficult"]);

                    // Strictly below Level5, the stored progress for the room's difficulty becomes
                    // the level one int value higher; for example, a current level of 2 stores 3.
                    // Finishing Level5 itself stores nothing here.
                    if (mgr.CurrentLevel < GameState.Level.Level5)
                    {
                        PlatformEnvironment.GetAppOwnerSaveData().SetStageProgressForDifficulty(diff,
                                    (GameState.Level)(((int)mgr.CurrentLevel) + 1));
                    }

                    // Regular levels go through the shop scene; bonus levels skip it, commit each
                    // in-game player's save data and load the async loader.
                    if (nextLevelState <= GameState.Level.Level5)
                    {
                        SceneManager.LoadScene("ComboShopScene");
                    }
                    else
                    {
                        // Only the slot driven by the app owner's input writes its score to
                        // AmountXP, but every in-game slot has its save data committed.
                        for (int pl = 0; pl < 4; pl++)
                        {
                            if (session.GetPlayer(pl).SlotState == PlayerSlot.PlayableState.InGame)
                            {
                                if (session.GetPlayer(pl).AssignedInput == pinput)
                                {
                                    PlatformEnvironment.GetAppOwnerSaveData().AmountXP = session.GetPlayer(pl).TotalScore;
                                }

                                PlatformEnvironment.CommitSaveData(session.GetPlayer(pl).AssignedInput, true);
                            }
                        }

                        SceneManager.LoadScene("LoadingAsync");
                    }
                }
                else
                {
                    Debug.LogError("[ActionLoadLevelSelectionScreen] Deveria ter passado aqui?");

                    SceneManager.LoadScene("Splashes");
                }
            }
            else
            {
                SceneManager.LoadScene("Splashes");
            }
        }
        else
        {
            IPlatformInput pinput = PlatformEnvironment.GetAppOwnerInput();

            // Offline, the stage stored in the continue data picks the branch: below Level5, one
            // of the EX levels, or anything else, which goes to "Splashes".
            if((int)PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().InStage < (int)GameState.Level.Level5)
            {
                GameState.Level nextLevel = GameState.Level.None;

                // An entered bonus stage overrides the normal next stage; otherwise the next stage
                // is the continue stage plus one as an int.
                if (GameState.EnteredBonusStage == GameState.Level.LevelEX1)
                {
                    TempLoadAsync.LevelName = "Level07";

                    nextLevel = GameState.Level.LevelEX1;
                }
                else if (GameState.EnteredBonusStage == GameState.Level.LevelEX2)
                {
                    TempLoadAsync.LevelName = "Level08";

                    nextLevel = GameState.Level.LevelEX2;
                }
                else
                {
                    nextLevel = (GameState.Level)((int)PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().InStage + 1);
                }

                // In this branch, progress advances by one from the continue stage even when a
                // bonus level comes next, while the continue data's current stage becomes
                // nextLevel. Example: InStage 1 with EX2 entered stores progress 2 and current
                // stage LevelEX2.
                PlatformEnvironment.GetAppOwnerSaveData().SetStageProgressForDifficulty(GameState.currentDifficulty,
                        (GameState.Level)((int)PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().InStage + 1));
                PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().SetCurStage(nextLevel);

                if (nextLevel <= GameState.Level.Level5)
                {
                    SceneManager.LoadScene("ComboShopScene");
                }
                else
                {
                    // Before a bonus level loads, the app owner's slot copies its player state
                    // into the continue data and its score into AmountXP, and then every in-game
                    // slot is committed.
                    for (int pl = 0; pl < 4; pl++)
                    {
                        if (session.GetPlayer(pl).SlotState == PlayerSlot.PlayableState.InGame)
                        {
                            if (session.GetPlayer(pl).AssignedInput == pinput)
                            {
                                PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().UpdateFromPlayer(session.GetPlayer(pl));
                                PlatformEnvironment.GetAppOwnerSaveData().AmountXP = session.GetPlayer(pl).TotalScore;
                            }

                            PlatformEnvironment.CommitSaveData(session.GetPlayer(pl).AssignedInput, true);
                        }
                    }

                    SceneManager.LoadScene("LoadingAsync");
                }
            }
            else if (PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().InStage == GameState.Level.LevelEX1 ||
                     PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().InStage == GameState.Level.LevelEX2)
            {
                // While inside an EX level, the entered bonus stage is read and then cleared in
                // GameState before branching.
                GameState.Level nextLevel = GameState.EnteredBonusStage;

                GameState.EnteredBonusStage = GameState.Level.None;

                // With no bonus entered, each in-game slot's data is saved and the level selection
                // screen loads.
                if (nextLevel == GameState.Level.None)
                {
                    for (int pl = 0; pl < 4; pl++)
                    {
                        if (session.GetPlayer(pl).SlotState == PlayerSlot.PlayableState.InGame)
                        {
                            if (session.GetPlayer(pl).AssignedInput == pinput)
                            {
                                PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().UpdateFromPlayer(session.GetPlayer(pl));
                                PlatformEnvironment.GetAppOwnerSaveData().AmountXP = session.GetPlayer(pl).TotalScore;
                            }

                            PlatformEnvironment.CommitSaveData(session.GetPlayer(pl).AssignedInput, true);
                        }
                    }

                    SceneManager.LoadScene("LevelSelectScreen");
                }
                else
                {
                    // A bonus entered from within an EX level sets the continue stage to a fixed
                    // regular level before the shop scene: Level3 for EX2 and Level5 for EX1.
                    if (nextLevel == GameState.Level.LevelEX2)
                    {
                        PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().SetCurStage(GameState.Level.Level3);
                    }
                    else if (nextLevel == GameState.Level.LevelEX1)
                    {
                        PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().SetCurStage(GameState.Level.Level5);
                    }
                    
                    SceneManager.LoadScene("ComboShopScene");
                }
            }
            else
            {
                SceneManager.LoadScene("Splashes");
            }
        }

        // Reached on every branch; the scene load has already been requested, and the action
        // finishes in this single call.
        isRunning = false;

        return 0;
    }
}
