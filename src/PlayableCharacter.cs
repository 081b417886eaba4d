/*
 * Describes one selectable character: its ID, localized name, strength and speed levels, super
 * power and resource paths. It also checks the character's unlock state against a player's save
 * data.
 */
using UnityEngine;
using Platform;
using GalbeLor.Tools.Localization;

public class PlayableCharacter : MonoBehaviour 
{
    public enum SuperPowerID
    {
        None = 0,
        Water = 1,
        Lightning = 2,
        Fire = 3,
        Earth = 4,
        Wind = 5,
        Sand = 6,
        All = 7
    }
    public int characterID;

    public string charName_ENG;
    public string charName_PTB;

    public string characterName
    {
        get
        {
            // Portuguese returns charName_PTB and every other language falls to charName_ENG; the
            // position of default within the switch does not change this.
            switch (LocalizationTool.CurrentLanguage)
            {
               default:
                   return charName_ENG;
                case Language.Portuguese:
                    return charName_PTB;
            }
        }
    }

    public int strLevel;
    public int spdLevel;
    public SuperPowerID superPower;
    public string resourcePath;
    public string resourcePathVersus;

    /// <summary>
    /// Missing save data or a missing upgrade record for characterID both count as locked.
    /// Otherwise the record's IsUnlocked flag decides.
    /// </summary>
    public bool IsUnlockedForPlayer(IPlatformInput aPlayerInput)
    {
        SaveData lPlayerSaveData = PlatformEnvironment.GetSaveDataForPlayerInput(aPlayerInput);
        if (lPlayerSaveData == null)
        {
            // The owner's save is looked up once; if the owner has no save data either,
            // the character counts as locked.
            lPlayerSaveData = PlatformEnvironment.GetSaveDataForPlayerInput(PlatformEnvironment.GetAppOwnerInput());
            if (lPlayerSaveData == null) return false;
        }
        SaveData.CharacterUpgrades lCharUpgradesData = lPlayerSaveData.GetCharacterUpgrades(this.characterID);
        if (lCharUpgradesData == null) return false;
        return lCharUpgradesData.IsUnlocked;
    }
    
}
