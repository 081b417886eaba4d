/// <summary>
/// Index of each text in the string tables Resources/LocalizedStrings/Strings_*.bytes:
/// LocalizationTool.GetText casts the value to UInt32 and reads that entry, and DialogData.FixID
/// takes a name's declaration index. So the values must stay sequential from 0, in the same order
/// as the tables; a new text is added at the end here and in every table.
/// Texts marked {0} are format strings.
/// </summary>
public enum LocalizedTextID
{
	// Common option values
	IDS_COMMON_ENABLED,
	IDS_COMMON_DISABLED,

	// Title screen
	IDS_TITLE_TOUCH_TO_START,
	IDS_TITLE_VER_INFO,							// {0} = version

	// HUD
	IDS_HUD_PRESS_START,
	IDS_HUD_PRESS_MENU,
	IDS_HUD_PRESS_OPTIONS,
	IDS_HUD_CONTINUE,							// followed by a new line and the countdown
	IDS_HUD_GAME_OVER,

	// Main menu
	IDS_MENU_NEW_GAME,							// followed by " +" for New Game Plus

	// In-game options
	IDS_OPTIONS_ENABLED,
	IDS_OPTIONS_DISABLED,

	// Pause
	IDS_PAUSE_POPUP_TITLE,						// {0} = player number
	IDS_PAUSE_POPUP_TITLE_MOBILE,

	// In game
	IDS_IN_GAME_LOST_INPUT,						// {0} = player number

	// Character select
	IDS_CHAR_SELECT_ORB_EARTH,
	IDS_CHAR_SELECT_ORB_FIRE,
	IDS_CHAR_SELECT_ORB_SAND,
	IDS_CHAR_SELECT_ORB_THUNDER,
	IDS_CHAR_SELECT_ORB_WATER,
	IDS_CHAR_SELECT_ORB_WIND,
	IDS_CHAR_SELECT_ORB_ALL,
	IDS_CHAR_SELECT_WAIT,
	IDS_CHAR_SELECT_CONFIRM,
	IDS_CHAR_SELECT_READY,
	IDS_CHAR_SELECT_NOT_AVAILABLE,

	// Ending
	IDS_ENDING_CHAR_UNLOCK,
	IDS_ENDING_ELITE_UNLOCK,

	// Gallery
	IDS_GALLEY_ART_BY,							// {0} = artist

	// Online
	IDS_ONLINE_LOBBY_ROOM_NAME,
	IDS_ONLINE_LOBBY_PASSWORD,
	IDS_ONLINE_SERVER_REGION_ASIA,
	IDS_ONLINE_SERVER_REGION_AU,
	IDS_ONLINE_SERVER_REGION_CAE,
	IDS_ONLINE_SERVER_REGION_EU,
	IDS_ONLINE_SERVER_REGION_JP,
	IDS_ONLINE_SERVER_REGION_SA,
	IDS_ONLINE_SERVER_REGION_US,
	IDS_ONLINE_SERVER_REGION_USW,

	// Save data: saving
	IDS_SAVE_DATA_SAVE_ERROR_TITLE,
	IDS_SAVE_DATA_SAVE_NO_SPACE,
	IDS_SAVE_DATA_SAVE_SYNC_NOT_ONLINE,
	IDS_SAVE_DATA_SAVE_SYNC_ERROR,
	IDS_SAVE_DATA_SAVE_SYNC_MAINTENANCE,
	IDS_SAVE_DATA_SAVE_GENERIC_ERROR,
	IDS_SAVE_DATA_SAVE_ERROR_CORRUPTED,

	// Save data: loading
	IDS_SAVE_DATA_LOAD_ERROR_TITLE,
	IDS_SAVE_DATA_LOAD_SYNC_NOT_ONLINE,
	IDS_SAVE_DATA_LOAD_SYNC_ERROR,
	IDS_SAVE_DATA_LOAD_SYNC_MAINTENANCE,
	IDS_SAVE_DATA_LOAD_GENERIC_ERROR,
	IDS_SAVE_DATA_LOAD_ERROR_CORRUPTED
}
