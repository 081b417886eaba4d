/*
 * Static store of global game settings shared across the program: play mode, difficulty, level
 * ids, the online flag and achievement flags. The private constructor keeps it from being
 * instantiated, so all access goes through its static members.
 */
using UnityEngine;

public class GameState
{
    public enum Game_Mode
    {
        CAMPAIGN,
        VERSUS
    };

    public enum Game_Difficulty
    {
        IZZY,
        NORMAL,
        HARD,
        ELITE
    };

    /// <summary>
    /// Negative values name menu and transition screens. Playable levels start at 0 and run up to
    /// LevelEX2, which is 7.
    /// </summary>
    public enum Level
    {
        None = -4,
        CharSelect = -3,
        LevelSelect = -2,
        LevelTransition = -1,
        Level1 = 0,
        Level2,
        Level3,
        Level4,
        Level5,
        Level6,
		LevelEX1,
		LevelEX2,
	};
	
	/// <summary>
	/// Used by GameSession.HasLocalPlayersAlive as its loop bound.
	/// </summary>
	public const int kMaxPlayerSlots = 4;
    public const string photonVersion = "1.0";

    private static bool _isOnline = false;

    private GameState() { }
	
	public static bool showHeadPlayerIcon = false;
    public static Game_Mode currentPlayMode = Game_Mode.CAMPAIGN;
    public static Game_Difficulty currentDifficulty = Game_Difficulty.NORMAL;
	public static bool currentCutsceneDialogsEnabled = true;
	public static string currentLocalGameMode = "LevelSelectScreen";
	
	//Holds true if the achievement was already awarded at some point. 
	public static bool[] AchievementReported = new bool[39];
	/// <summary>
	/// None (-4) means no bonus stage has been entered.
	/// </summary>
	public static Level EnteredBonusStage = Level.None;

    public static bool isOnline
    {
        get { return _isOnline; }
        set { _isOnline = value; }
    }
    
}
