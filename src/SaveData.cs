using System.IO;
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary> This class is in charge to store all save data (serialization/deserialization) and convert it to the binary block written on disk (memory card) </summary>
public class SaveData
{
	#region SaveData Public Interfaces
	/// <summary> This class work as an accessor for SaveData Characters Data </summary>
	public interface CharacterUpgrades
	{
		/// <summary>
		/// Each upgrade level counts up from 0 to a cap of 3, and IsFullyUpgraded means all four
		/// have reached it.
		/// </summary>
		int CharacterID { get; }
		bool IsUnlocked { get; }
		
		int ComboPunch { get; }
		int ComboKick { get; }

		int BlitzPunch { get; }
		int BlitzKick { get; }

		bool IsFullyUpgraded { get; }

		void UpgradeComboPunch();
		void UpgradeComboKick();
		void UpgradeBlitzPunch();
		void UpgradeBlitzKick();

		void ForceUpgrades(int comboPunch, int comboKick, int blitzPunch, int blitzKick);
	}

	/// <summary> This class work as an accessor to store the last progress info of game </summary>
	public interface ContinueData
	{
		/// <summary>
		/// IsAvailable is a flag toggled only by EnableData and DisableData; the other values are
		/// kept whether it is set or not.
		/// </summary>
		bool IsAvailable { get; }
		GameState.Game_Difficulty SelectedDifficulty { get; }
		GameState.Level InStage { get; }
		int RemainingLives { get; }
		int RemainingContinues { get; }
		int ChosenCharacter { get; }
		bool UsedSuper { get; }
		bool IsNewGamePlus { get; }

		void UpdateFromPlayer(PlayerSlot aPlayer);
		void SetCurStage(GameState.Level aStage);
		void SetSelectedDifficulty(GameState.Game_Difficulty aDifficulty);
		void SetUsedSuper(bool aUsed);
		void SetNewGamePlus(bool aEnabled);

		void EnableData();
		void DisableData();
	}

	/// <summary> This class work as an accessor to store the last configuration between a gamepad device and the game </summary>
	public interface JoystickProfile
	{
		/// <summary>
		/// Bindings are stored per INPUT_TYPE value, so that enum's values must lie in 0..9 to fit
		/// the ten-slot array.
		/// </summary>
		string GetKeyBinding(PlayerInput.INPUT_TYPE aKey);
		void SetKeyBinding(PlayerInput.INPUT_TYPE aKey, string aValue);
		void SetProfileName(string aName);
	}

	/// <summary> This class work as an accessor to let the Player get info about his performance on his last games </summary>
	public interface PlayerStatistics
	{
		/// <summary>
		/// Counts are kept only for IDs 50 to 149 and only while the play mode is CAMPAIGN; other
		/// calls read 0 or change nothing.
		/// </summary>
		int DefeatedEnemies(int aCharID);
		void IncreaseDefeatedEnemy(int aCharID);
		int TotalLostLives { get; }
		void IncreaseTotalLostLives();
	}

	/// <summary> This class work as an accessor to the Player preferences </summary>
	public interface Preferences
	{
		/// <summary>
		/// Volumes are fractions from 0 to 1 on this interface but are saved as whole percentages.
		/// </summary>
		float VolumeSFX { get; set; }
		float VolumeBGM { get; set; }
		GalbeLor.Tools.Localization.Language LanguageID { get; set; }
		bool JoystickSpeakerEnabled { get; set; }
		bool RumbleEnabled { get; set; }
		bool CutsceneDialogsEnabled { get; set; }
		CloudRegionCode OnlineServerRegion { get; set; }
		bool FriendlyFireEnabled { get; set; }
	}
	#endregion

	public enum Result
	{
		Success = 0,
		Busy = 1,
		TaskIgnored = 2,
		Corrupted = 3,
		Tempered = 4,
		Canceled = 5,
		NoSpaceAvailable = 6,
		NotMounted = 7,
		GenericError = 8,
		OnlineSyncError = 9,
		OnlineSyncLocalOutdated = 10,
		OnlineSyncMaintenance = 11,
		OnlineSyncNotConnected = 12,
	}

	#region Class SaveDataInternal
	/// <summary> Class with all info that will be exposed on disk using JSON format </summary>
	[Serializable]
	private class SaveDataInternal
	{
		#region Class CharacterUpgrades
		/// <summary>
		/// JsonUtility writes only the public fields of these classes, so the properties add
		/// nothing to the file, and renaming a field changes the JSON key it is saved under.
		/// </summary>
		[Serializable]
		public class CharacterUpgrades : SaveData.CharacterUpgrades
		{
			public int characterID;
			public bool isUnlocked;
			public bool didCompletedCampaign;

			public int comboPunch;
			public int comboKick;
			public int blitzPunch;
			public int blitzKick;
			
			/// <summary>
			/// Defaults are applied first and the ID after. Only IDs 1 to 4 start unlocked, so ID 0
			/// and ID 5 start locked.
			/// </summary>
			public CharacterUpgrades(int aID)
			{
				DefaultInitialize();
				characterID = aID;
				isUnlocked = aID < 5 && aID > 0;
			}

			public int CharacterID { get { return characterID; } }
			public bool IsUnlocked { get { return isUnlocked; } }

			public bool DidCompletedCampaign { get { return didCompletedCampaign; } }

			public int ComboPunch { get { return comboPunch; } }
			public int ComboKick { get { return comboKick; } }
			public int BlitzPunch { get { return blitzPunch; } }
			public int BlitzKick { get { return blitzKick; } }
			public bool IsFullyUpgraded { get { return blitzPunch == 3 && blitzKick == 3 && comboPunch == 3 && comboKick == 3; } }

			/// <summary>
			/// Blitz punch starts at level 1 and the other three at 0, and campaign completion
			/// starts false.
			/// </summary>
			public void DefaultInitialize()
			{
				characterID = -1;
				isUnlocked = false;
				didCompletedCampaign = false;

				comboPunch = 0;
				comboKick = 0;
				blitzPunch = 1;
				blitzKick = 0;
			}

			/// <summary>
			/// Each Upgrade method raises its level by one and stops at 3, so further calls at 3 do
			/// nothing.
			/// </summary>
			public void UpgradeComboPunch()
			{
				if (comboPunch < 3)
					comboPunch++;
			}

			public void UpgradeComboKick()
			{
				if (comboKick < 3)
					comboKick++;
			}

			public void UpgradeBlitzPunch()
			{
				if (blitzPunch < 3)
					blitzPunch++;
			}

			public void UpgradeBlitzKick()
			{
				if (blitzKick < 3)
					blitzKick++;
			}

			/// <summary>
			/// Values are stored exactly as given, without the 0..3 cap that the Upgrade methods
			/// keep.
			/// </summary>
			public void ForceUpgrades(int comboPunch, int comboKick, int blitzPunch, int blitzKick)
			{
				this.comboPunch = comboPunch;
				this.comboKick = comboKick;
				this.blitzPunch = blitzPunch;
				this.blitzKick = blitzKick;
			}
		}
		#endregion

		#region Class ContinueData
		[Serializable]
		public class ContinueData : SaveData.ContinueData
		{
			/// <summary>
			/// Enum values are stored as ints, and the properties cast them back, so the numeric
			/// values of Game_Difficulty and Level must stay the same between saves.
			/// </summary>
			public bool isAvailable;
			public int selectedDifficulty;
			public int inStage;
			public int remainingLives;
			public int remainingContinues;
			public int chosenCharacter;
			public bool usedSuper;
			public bool isNewGamePlus;

			public ContinueData()
			{
				isAvailable = false;
			}

			public bool IsAvailable { get { return isAvailable; } }
			public GameState.Game_Difficulty SelectedDifficulty { get { return (GameState.Game_Difficulty)selectedDifficulty; } }
			public GameState.Level InStage { get { return (GameState.Level)inStage; } }
			public int RemainingContinues { get { return remainingContinues; } }
			public int RemainingLives { get { return remainingLives; } }
			public int ChosenCharacter { get { return chosenCharacter; } }
			public bool UsedSuper { get { return usedSuper;} }
			public bool IsNewGamePlus { get { return isNewGamePlus; } }

			/// <summary>
			/// Lives are kept within 1 to 99, e.g. 0 lives is saved as 1 and 150 as 99; continues
			/// are copied unchanged. aPlayer.ChosenCharacter is read directly.
			/// </summary>
			public void UpdateFromPlayer(PlayerSlot aPlayer)
			{
				chosenCharacter = aPlayer.ChosenCharacter.characterID;
				remainingLives = aPlayer.RemainingLives < 1 ? 1 : aPlayer.RemainingLives;
				remainingContinues = aPlayer.RemainingContinues;

				if (remainingLives > 99)
					remainingLives = 99;
			}

			public void SetCurStage(GameState.Level aStage)
			{
				inStage = (int)aStage;
			}

			public void SetSelectedDifficulty(GameState.Game_Difficulty aDifficulty)
			{
				selectedDifficulty = (int)aDifficulty;
			}

			public void SetUsedSuper(bool aUsed)
			{
				usedSuper = aUsed;
			}

			public void SetNewGamePlus(bool aEnabled)
			{
				isNewGamePlus = aEnabled;
			}

			public void EnableData()
			{
				isAvailable = true;
			}

			public void DisableData()
			{
				isAvailable = false;
			}
		}
		#endregion

		#region Class Preferences
		[Serializable]
		public class Preferences : SaveData.Preferences
		{
			/// <summary>
			/// Volumes are whole percentages from 0 to 100; language and region are enums stored as
			/// ints, as in ContinueData.
			/// </summary>
			public int volumeSFX;
			public int volumeBGM;
			public int languageID;
			public bool joystickSpeakerEnabled;
			public bool rumbleEnabled;
			public bool cutsceneDialogsEnabled;
			public int cloudRegionCode;
			public bool friendlyFireEnabled;

			/// <summary>
			/// A new save gets both volumes at 100 (1.0 through the properties), Portuguese, region
			/// us and friendly fire off.
			/// </summary>
			public Preferences()
			{
				volumeSFX = 100;
				volumeBGM = 100;
				joystickSpeakerEnabled = true;
				rumbleEnabled = true;
				cutsceneDialogsEnabled = true;
				friendlyFireEnabled = false;
				languageID = (int)GalbeLor.Tools.Localization.Language.Portuguese;
				cloudRegionCode = (int)CloudRegionCode.us;
			}

			public float VolumeSFX
			{
				get { return volumeSFX / 100f; }
				// The value is clamped to 0..1 and rounded to a whole percent, e.g. 0.456 stores
				// 46 and reads back 0.46, and 1.7 stores 100.
				set { volumeSFX = Mathf.RoundToInt(100f * Mathf.Clamp(value, 0.0f, 1.0f)); }
			}

			public float VolumeBGM
			{
				get { return volumeBGM / 100f; }
				set { volumeBGM = Mathf.RoundToInt(100f * Mathf.Clamp(value, 0.0f, 1.0f)); }
			}

			public GalbeLor.Tools.Localization.Language LanguageID
			{ 
				get { return (GalbeLor.Tools.Localization.Language)languageID; }
				set { languageID = (int)value; }
			}

			public bool JoystickSpeakerEnabled
			{
				get { return joystickSpeakerEnabled; }
				set { joystickSpeakerEnabled = value; }
			}

			public bool RumbleEnabled
			{
				get { return rumbleEnabled; }
				set { rumbleEnabled = value; }
			}

			public bool CutsceneDialogsEnabled
			{
				get { return cutsceneDialogsEnabled; }
				set { cutsceneDialogsEnabled = value; }
			}

			public CloudRegionCode OnlineServerRegion
			{
				get { return (CloudRegionCode)cloudRegionCode; }
				set { cloudRegionCode = (int)value; }
			}

			public bool FriendlyFireEnabled
			{
				get { return friendlyFireEnabled; }
				set { friendlyFireEnabled = value; }
			}
		}
		#endregion

		#region Class PlayerStatistics
		[Serializable]
		public class PlayerStatistics : SaveData.PlayerStatistics
		{
			public int totalLostLives;
			/// <summary>
			/// Slot k holds the count for character ID 50 + k, covering IDs 50 to 149.
			/// </summary>
			public int[] totalDeadEnemies = new int[100];

			public int TotalLostLives { get { return totalLostLives; } }

			public void IncreaseTotalLostLives()
			{
				// Lives lost outside CAMPAIGN are not counted.
				if (GameState.currentPlayMode == GameState.Game_Mode.CAMPAIGN)
					totalLostLives++;
			}

			public int DefeatedEnemies(int aCharID)
			{
				// E.g. ID 57 reads slot 7 in CAMPAIGN; ID 12, ID 150, or any ID outside CAMPAIGN
				// reads 0.
				if (GameState.currentPlayMode == GameState.Game_Mode.CAMPAIGN && aCharID >= 50 && (aCharID-50) < totalDeadEnemies.Length)
					return totalDeadEnemies[aCharID - 50];
				else
					return 0;
			}

			public void IncreaseDefeatedEnemy(int aCharID)
			{
				if (GameState.currentPlayMode == GameState.Game_Mode.CAMPAIGN && aCharID >= 50 && (aCharID - 50) < totalDeadEnemies.Length)
					totalDeadEnemies[aCharID-50]++;
			}
		}
		#endregion

		#region Class JoystickProfile
		[Serializable]
		public class JoystickProfile : SaveData.JoystickProfile
		{
			public string inputName;
			/// <summary>
			/// inputName is the key compared with an input's DisplayName when a profile is restored
			/// or stored.
			/// </summary>
			public string[] keyBindings = new string[10];

			public string GetKeyBinding(PlayerInput.INPUT_TYPE aKey)
			{
				return keyBindings[(int)aKey];
			}

			public void SetKeyBinding(PlayerInput.INPUT_TYPE aKey, string aValue)
			{
				keyBindings[(int)aKey] = aValue;
			}

			public void SetProfileName(string aName)
			{
				inputName = aName;
			}
		}
		#endregion

		public int saveDataVersion;
		public int randomSeed;
		/// <summary>
		/// commitVal is raised only through IncreaseCommitVal, and cloudSyncState starts at -1 for
		/// new data.
		/// </summary>
		public uint commitVal;
		public int cloudSyncState;

		/// <summary>
		/// Holds one record per playable character with an ID below 50. stageProgressList has one
		/// entry per Game_Difficulty value, indexed by its int.
		/// </summary>
		public List<CharacterUpgrades> characterUpgradesList;
		public List<int> stageProgressList;
		public int levelEx1Unlocked;
		public int levelEx2Unlocked;
		public ContinueData continueData;
		
		public string ownerUID;
		public int amountXP;
		public uint gallery1;
		public uint gallery2;
		public uint achieves1;
		public uint achieves2;

		public Preferences prefs;
		public PlayerStatistics playerStats;
		public List<JoystickProfile> joystickProfilesList;

		public SaveDataInternal()
		{
			// ParseJsonData overwrites this object in place, so the values set here remain for any
			// field the loaded JSON leaves out.
			saveDataVersion = 0x01;
			commitVal = 0;
			ownerUID = "0";
			cloudSyncState = -1;
			// Range with int bounds excludes the upper bound, so the seed lies in
			// 0..int.MaxValue-1.
			randomSeed = UnityEngine.Random.Range(0, int.MaxValue);
			gallery1 = 0;
			gallery2 = 0;
			achieves1 = 0;
			achieves2 = 0;

			characterUpgradesList = new List<CharacterUpgrades>(10);
			// Only IDs below 50 get upgrade records; IDs from 50 up are the ones PlayerStatistics
			// counts.
			foreach (PlayableCharacter chara in PlayableCharacterList.Get())
			{
				if (chara.characterID < 50)
					characterUpgradesList.Add(new CharacterUpgrades(chara.characterID));
			}

			stageProgressList = new List<int>(4);
			// Adds one zeroed entry per Game_Difficulty value, so a difficulty's int value is its
			// index.
			for (int i = 0, n = Enum.GetValues(typeof(GameState.Game_Difficulty)).Length; i < n; i++)
				stageProgressList.Add(0);

			// ELITE starts at -1, below any stage with a non-negative value, so the first such
			// stage up to Level6 saved for it replaces it.
			stageProgressList[(int)GameState.Game_Difficulty.ELITE] = -1;

			levelEx1Unlocked = 0;
			levelEx2Unlocked = 0;
			continueData = new ContinueData();
			continueData.DisableData();
			amountXP = 0;

			prefs = new Preferences();
			playerStats = new PlayerStatistics();
			joystickProfilesList = new List<JoystickProfile>(4);
		}

		public bool ValidateData()
		{
			return true;
		}
	}
	#endregion

	#region Class SaveData
	public static bool ObfuscateDataEnabled = true;
	private static readonly byte kShift = 44;

	/// <summary>
	/// Text is encoded as UTF-8 and then as Base64, and every byte of the Base64 text is shifted
	/// down by kShift. The result is written after a 4-byte header and a 4-byte little-endian
	/// length, then padded to 16384 bytes. FromBinaryData reverses each step.
	/// </summary>
	public static byte[] ToBinaryData(string aBinTxt, bool aForceObfuscateEnabled = false)
	{
		if (!ObfuscateDataEnabled && !aForceObfuscateEnabled)
			return System.Text.Encoding.UTF8.GetBytes(aBinTxt);

		string sTmpBin64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(aBinTxt));
		byte[] aBinData = System.Text.Encoding.UTF8.GetBytes(sTmpBin64);
		// Byte arithmetic wraps, so adding kShift back in FromBinaryData restores each byte.
		for (int i = 0; i < aBinData.Length; i++)
			aBinData[i] = (byte)(aBinData[i] - kShift);
		// Build memory card data
		using (MemoryStream oMemStream = new MemoryStream())
		{
			using (BinaryWriter oBinStream = new BinaryWriter(oMemStream))
			{
				// Write file header magic id
				oBinStream.Write((byte)9);
				oBinStream.Write((byte)9);
				oBinStream.Write((byte)43);
				oBinStream.Write((byte)32);
				// Write file data
				oBinStream.Write(aBinData.Length);
				oBinStream.Write(aBinData);
				// Fill reminder space on the 16KB block
				int nRemind = 16384 - (int)oMemStream.Length;
				// The shifted payload is repeated until the block is full. E.g. 1000 payload bytes
				// after the 8 header bytes leave 15376, filled by 15 whole copies and 376 more
				// bytes. A payload over 16376 bytes gets no padding, and a block longer than 16384
				// is rejected by FromBinaryData.
				while (nRemind > 0)
				{
					int tmp = nRemind >= aBinData.Length ? aBinData.Length : nRemind;
					oBinStream.Write(aBinData, 0, tmp);
					nRemind -= tmp;
				}
				aBinData = oMemStream.ToArray();
			}
		}
		return aBinData;
	}

	/// <summary>
	/// Returns null when the block is not exactly 16384 bytes, has another header, is shorter than
	/// its stored length, or its unshifted bytes are not valid Base64. Bytes after the stored
	/// length are padding and are never read.
	/// </summary>
	public static string FromBinaryData(byte[] aBinData, bool aForceObfuscateEnabled = false)
	{
		if (!ObfuscateDataEnabled && !aForceObfuscateEnabled)
			return System.Text.Encoding.UTF8.GetString(aBinData, 0, aBinData.Length);

		if (aBinData.Length != 16384)
			return null;

		byte[] aEncodedBin = null;
		using (MemoryStream oMemStream = new MemoryStream(aBinData))
		{
			using (BinaryReader oBinStream = new BinaryReader(oMemStream))
			{
				if (oBinStream.ReadByte() != 9) return null;
				if (oBinStream.ReadByte() != 9) return null;
				if (oBinStream.ReadByte() != 43) return null;
				if (oBinStream.ReadByte() != 32) return null;
				int n = oBinStream.ReadInt32();
				// Extract file data
				aEncodedBin = new byte[n];
				int amt = oBinStream.Read(aEncodedBin, 0, aEncodedBin.Length);
				if (amt != n) return null;
			}
		}
		for (int i = 0; i < aEncodedBin.Length; i++)
			aEncodedBin[i] = (byte)(aEncodedBin[i] + kShift);
		try
		{
			// Base64 is decoded from the unshifted bytes and the result read as UTF-8, the inverse
			// of the first two steps of ToBinaryData.
			byte[] aTmpBin64 = Convert.FromBase64String(System.Text.Encoding.UTF8.GetString(aEncodedBin, 0, aEncodedBin.Length));
			string sDecodedData = System.Text.Encoding.UTF8.GetString(aTmpBin64, 0, aTmpBin64.Length);
			return sDecodedData;
		}
		catch (FormatException)
		{
			return null;
		}
	}

	/// <summary> Serializes all the chosen data in the variable 'm_saveData' using a JSON format </summary>
	public string ToJsonData()
	{
		// true asks for indented output; only the public fields of m_saveData and its nested
		// classes are written.
		return UnityEngine.JsonUtility.ToJson(m_saveData, true);
	}

	/// <summary> Catches a text string formatted in JSON and assign its variable elements into the internal variable 'm_saveData' </summary>
	public bool ParseJsonData(string aJsonData)
	{
		try
		{
			// The existing m_saveData is filled in place, so fields missing from the JSON keep the
			// values they had before. Invalid JSON raises ArgumentException, which is turned into
			// false.
			UnityEngine.JsonUtility.FromJsonOverwrite(aJsonData, m_saveData);
		}
		catch (ArgumentException)
		{
			return false;
		}

		return true;
	}

	#region CharacterUpgrades Methods
	/// <summary>
	/// Linear search that returns the first record with that ID, or null when there is none, e.g.
	/// for an ID of 50 or more.
	/// </summary>
	public CharacterUpgrades GetCharacterUpgrades(int aCharID)
	{
		for (int i = 0; i < m_saveData.characterUpgradesList.Count; i++)
		{
			if (m_saveData.characterUpgradesList[i].characterID == aCharID)
				return m_saveData.characterUpgradesList[i];
		}

		return null;
	}

	/// <summary>
	/// Every record with the ID is updated; an unknown ID changes nothing, and IsCharacterUnlocked
	/// returns false for it.
	/// </summary>
	public void UnlockCharacter(int aCharID)
	{
		for (int i = 0; i < m_saveData.characterUpgradesList.Count; i++)
		{
			if (m_saveData.characterUpgradesList[i].characterID == aCharID)
				m_saveData.characterUpgradesList[i].isUnlocked = true;
		}
	}

	public bool IsCharacterUnlocked(int aCharID)
	{
		for (int i = 0; i < m_saveData.characterUpgradesList.Count; i++)
		{
			if (m_saveData.characterUpgradesList[i].characterID == aCharID)
				return m_saveData.characterUpgradesList[i].isUnlocked;
		}
		return false;
	}

	/// <summary>
	/// Campaign completion is not part of the CharacterUpgrades interface, so callers reach it
	/// through this method and DidCharacterCompletedCampaign.
	/// </summary>
	public void MarkCharacterAsCompletedCampaign(int aCharID)
	{
		for (int i = 0; i < m_saveData.characterUpgradesList.Count; i++)
		{
			if (m_saveData.characterUpgradesList[i].characterID == aCharID)
				m_saveData.characterUpgradesList[i].didCompletedCampaign = true;
		}
	}

	public bool DidCharacterCompletedCampaign(int aCharID)
	{
		for (int i = 0; i < m_saveData.characterUpgradesList.Count; i++)
		{
			if (m_saveData.characterUpgradesList[i].characterID == aCharID)
				return m_saveData.characterUpgradesList[i].didCompletedCampaign;
		}
		return false;
	}
	#endregion

	public GameState.Level GetStageProgressForDifficulty(GameState.Game_Difficulty aDifficulty)
	{
		// Returns the stored int cast to Level, which is -1 for an ELITE entry never raised.
		return (GameState.Level)m_saveData.stageProgressList[(int)aDifficulty];
	}

	public void SetStageProgressForDifficulty(GameState.Game_Difficulty aDifficulty, GameState.Level aStage)
	{
		// Progress only rises. A stage above Level6, or one not beyond the stored value, is
		// ignored; e.g. with 3 stored, a stage whose value is 2 leaves 3.
		if (aStage <= GameState.Level.Level6 && (int)aStage > m_saveData.stageProgressList[(int)aDifficulty])
			m_saveData.stageProgressList[(int)aDifficulty] = (int)aStage;
	}

	public bool IsLevelEX1Unlocked()
	{
		return m_saveData.levelEx1Unlocked != 0;
	}

	public bool IsLevelEX2Unlocked()
	{
		return m_saveData.levelEx2Unlocked != 0;
	}

	/// <summary>
	/// Any level other than LevelEX1 and LevelEX2 is ignored.
	/// </summary>
	public void UnlockEXLevel(GameState.Level aExLevel)
	{
		if (aExLevel == GameState.Level.LevelEX1)
			m_saveData.levelEx1Unlocked = 1;
		else if (aExLevel == GameState.Level.LevelEX2)
			m_saveData.levelEx2Unlocked = 1;
	}

	public ContinueData GetContinueData()
	{
		// Callers get null while GameState.isOnline is true and must check for it; HasContinueData
		// ignores the online state.
		if (GameState.isOnline)
			return null;
		return m_saveData.continueData;
	}

	public bool HasContinueData()
	{
		return m_saveData.continueData.IsAvailable;
	}

	public PlayerStatistics GetPlayerStatistics()
	{
		return m_saveData.playerStats;
	}

	public Preferences GetPreferences()
	{
		return m_saveData.prefs;
	}

	/// <summary>
	/// The first profile whose inputName equals the input's DisplayName is restored into the input;
	/// with no match the input is left unchanged.
	/// </summary>
	public void GetFromJoystickProfile(Platform.IPlatformInput aInput)
	{
		SaveData.JoystickProfile tmpProfile = null;
		for (int i = 0; i < m_saveData.joystickProfilesList.Count; i++)
		{
			if (m_saveData.joystickProfilesList[i].inputName == aInput.DisplayName)
				tmpProfile = m_saveData.joystickProfilesList[i];

			if (tmpProfile != null)
			{
				aInput.RestoreFromProfile(tmpProfile);
				break;
			}
		}
	}

	public void SetToJoystickProfile(Platform.IPlatformInput aInput)
	{
		// A fresh profile is generated from the input on each call. It replaces every stored entry
		// whose inputName equals the input's DisplayName, or is appended when none matches.
		SaveDataInternal.JoystickProfile tmpProfile = new SaveDataInternal.JoystickProfile();
		aInput.GenerateProfile(tmpProfile);
		bool profileExists = false;
		for (int i = 0; i < m_saveData.joystickProfilesList.Count; i++)
		{
			if (m_saveData.joystickProfilesList[i].inputName == aInput.DisplayName)
			{
				m_saveData.joystickProfilesList[i] = tmpProfile;
				profileExists = true;
			}
		}

		if (!profileExists)
			m_saveData.joystickProfilesList.Add(tmpProfile);
	}

	/* Default Methods */
	public int AmountXP
	{
		get { return m_saveData.amountXP; }
		set
		{
			m_saveData.amountXP = value;
			// XP is capped at 999999999 on assignment.
			if (m_saveData.amountXP > 999999999)
				m_saveData.amountXP = 999999999;			
		}
	}

	public uint CurCommitVal { get { return m_saveData.commitVal; } }
	public void IncreaseCommitVal()
	{
		m_saveData.commitVal++;
	}

	public void UpdateOwnerUID(string aOwnerUID)
	{
		m_saveData.ownerUID = aOwnerUID;
	}

	/* This CloudSyncState field works as a flag to indicate if this savedata on disk is in sync with the cloud
	 *  -1 = No sync yet (New data)
	 *   0 = local data is not in sync
	 *   1 = local data is in sync
	 */
	public void SetCloudSyncStateEnabled()
	{
		m_saveData.cloudSyncState = 1;
	}

	public void SetCloudSyncStateDisabled()
	{
		m_saveData.cloudSyncState = 0;
	}

	public int CurCloudSyncState { get { return m_saveData.cloudSyncState; } }

	public int RandomSeed { get { return m_saveData.randomSeed; } }

	/// <summary>
	/// Reads and writes gallery1 directly.
	/// </summary>
	public uint GalleryUnlocks
	{
		get { return m_saveData.gallery1; }
		set { m_saveData.gallery1 = value; }
	}

	public void MarkAchievementUnlocked(GameAchievement aAchievement, Platform.IPlatformInput aInput)
	{
		// IDs 0 to 31 set that bit of achieves1, and higher IDs set bit ID-32 of achieves2, e.g.
		// ID 35 sets bit 3. Setting a bit that is already set changes nothing.
		int tmpAchievement = ((int)aAchievement);
		if (tmpAchievement < 32)
		{
			m_saveData.achieves1 |= (1u << tmpAchievement);
		}
		else
		{
			tmpAchievement -= 32;
			m_saveData.achieves2 |= (1u << tmpAchievement);
		}

		// Platinum fires when all 32 bits of achieves1 and bits 0..4 of achieves2 are set, that is
		// IDs 0..36. Unlocking Platinum records it here too, so it must not fire again from its own
		// call, or the two calls would recurse without end.
		bool achieves1Filled = m_saveData.achieves1 == UInt32.MaxValue;
		bool achieves2Filled = (m_saveData.achieves2 & 31u) == 31u;
		if (achieves1Filled && achieves2Filled && aAchievement != GameAchievement.Platinum)
			PlatformEnvironment.UnlockAchievement(GameAchievement.Platinum, aInput);
	}

	public bool ValidateData()
	{
		return m_saveData.ValidateData();
	}

	#region Public Variables/Properties
	/// <summary> Internal variable that stores all save data </summary>
	private SaveDataInternal m_saveData;
	#endregion

	#region Constructors
	/// <summary>
	/// The internal data starts with every constructor default, and the owner UID given here
	/// replaces the default "0".
	/// </summary>
	public SaveData(string aOwnerUID)
	{
		m_saveData = new SaveDataInternal();
		m_saveData.ownerUID = aOwnerUID;
	}
	#endregion
	#endregion
}
