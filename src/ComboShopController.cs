/*
 * Applies combo-shop purchases to a player's save data and unlocks upgrade achievements. When the
 * shop finishes, it stores offline progress and routes to the next scene. BuyItem handles one
 * purchase for one PlayerSlot. ShopEnd either commits saves and goes to LevelSelectScreen, or
 * queues LevelTransitionScreen and loads SaveGameScene.
 */
using Platform;
using System.Collections.Generic;
using UnityEngine;

public class ComboShopController : MonoBehaviour
{
    #region Enums
    public enum ComboItem
    {
        BlitzPunch,
        BlitzKick,
        ComboPunch,
        ComboKick,
        ExtraLife,
        ExtraContinue
    }
    #endregion

    #region Serialized Variables

    public List<tk2dSpriteAnimation> characterAnimations;

    #endregion

    #region Public

    /// <summary>
    /// Purchases for slots driven by NetworkDummyInput return at once, so only local players change
    /// save data. The four move upgrades go to the chosen character's upgrade record, ExtraLife
    /// adds a life to the slot, and ExtraContinue changes nothing here.
    /// </summary>
    public void BuyItem(PlayerSlot aPlayer, ComboItem aBoughtItem)
    {
        if (aPlayer.AssignedInput is NetworkDummyInput)
            return;

        SaveData saveData = aPlayer.PlayerSaveData;
        switch (aBoughtItem)
        {
            case ComboItem.BlitzPunch:
                saveData.GetCharacterUpgrades(aPlayer.ChosenCharacter.characterID).UpgradeBlitzPunch();
                break;
            case ComboItem.BlitzKick:
                saveData.GetCharacterUpgrades(aPlayer.ChosenCharacter.characterID).UpgradeBlitzKick();
                break;
            case ComboItem.ComboPunch:
                saveData.GetCharacterUpgrades(aPlayer.ChosenCharacter.characterID).UpgradeComboPunch();
                break;
            case ComboItem.ComboKick:
                saveData.GetCharacterUpgrades(aPlayer.ChosenCharacter.characterID).UpgradeComboKick();
                break;
            case ComboItem.ExtraLife:
                aPlayer.IncreaseLife();
                break;
            case ComboItem.ExtraContinue:
                break;
        }

        // Checked after every purchase, ExtraLife included, so any purchase made while fully
        // upgraded calls UnlockAchievement again.
        if (saveData.GetCharacterUpgrades(aPlayer.ChosenCharacter.characterID).IsFullyUpgraded)
        {
            // Character IDs 1 to 11 each map to their own achievement; any other ID keeps this
            // starting value.
            GameAchievement achievement = GameAchievement.JurasFullyUpgraded;
            switch (aPlayer.ChosenCharacter.characterID)
            {
                case 1:
                    achievement = GameAchievement.JurasFullyUpgraded;
                    break;
                case 2:
                    achievement = GameAchievement.IzzyFullyUpgraded;
                    break;
                case 3:
                    achievement = GameAchievement.BrunoFullyUpgraded;
                    break;
                case 4:
                    achievement = GameAchievement.EvansFullyUpgraded;
                    break;
                case 5:
                    achievement = GameAchievement.Sadiv66FullyUpgraded;
                    break;
                case 6:
                    achievement = GameAchievement.HannaFullyUpgraded;
                    break;
                case 7:
                    achievement = GameAchievement.BebbaFullyUpgraded;
                    break;
                case 8:
                    achievement = GameAchievement.RenataFullyUpgraded;
                    break;
                case 9:
                    achievement = GameAchievement.DriFullyUpgraded;
                    break;
                case 10:
                    achievement = GameAchievement.DanielFullyUpgraded;
                    break;
                case 11:
                    achievement = GameAchievement.MiguelFullyUpgraded;
                    break;
            }
            PlatformEnvironment.UnlockAchievement(achievement, aPlayer.AssignedInput);
        }

        // Scans IDs 1 to 11 in the same save data and stops at the first character not fully
        // upgraded; only when all eleven are done is the overall achievement unlocked.
        bool allFullyUpgraded = true;
        for (int charId = 1; charId <= 11; charId++)
        {
            if (!saveData.GetCharacterUpgrades(charId).IsFullyUpgraded)
            {
                allFullyUpgraded = false;
                break;
            }
        }

        if (allFullyUpgraded)
        {
            PlatformEnvironment.UnlockAchievement(GameAchievement.AllFullyUpgraded, aPlayer.AssignedInput);
        }
    }

    public void ShopEnd()
    {
        if(!GameState.isOnline)
        {
            IPlatformInput appInput = PlatformEnvironment.GetAppOwnerInput();
            GameSession gameSession = GameObject.FindObjectOfType<GameSession>();

            // Offline, every in-game slot among the four that uses the app owner's input writes
            // its state into the continue data, and its total score becomes the saved XP.
            for (int i = 0; i < 4; i++)
            {
                if (gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame && gameSession.GetPlayer(i).AssignedInput == appInput)
                {
                    PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().UpdateFromPlayer(gameSession.GetPlayer(i));
                    PlatformEnvironment.GetAppOwnerSaveData().AmountXP = gameSession.GetPlayer(i).TotalScore;
                }
            }            
        }

        if (SaveScreenController.NextLevel == "LevelSelectScreen") // Acabaram de jogar a ultima fase, chagar os players pq ja esta terminado o joguinho
        {
            GameSession gSession = GameObject.FindObjectOfType<GameSession>();

            // Commits save data, passing true, for each of the four slots that is in game before
            // leaving.
            for (int i = 0; i < 4; i++)
            {
                if (gSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame )
                {
                    PlatformEnvironment.CommitSaveData(PlatformEnvironment.GetPlayerInput(i), true); // Salvar Unlocks e save normal..
                }
            }
            PhotonNetwork.LoadLevel("LevelSelectScreen");
            return;
        }
        // Otherwise the save scene runs next and is told to continue to the level transition.
        SaveScreenController.NextLevel = "LevelTransitionScreen";
        PhotonNetwork.LoadLevel("SaveGameScene");
    }
    #endregion
}
