namespace GalbeLor.Tools.Localization {
	using UnityEngine;
	using System;
	using System.Text;

	/// <summary>
	/// Localization tool.
	/// </summary>
	public class LocalizationTool {
		/// <summary>
		/// Initializes a new instance of the <see cref="GalbeLor.Tools.Localization.LocalizationTool"/> class.
		/// </summary>
		private LocalizationTool() {
		}

		//static fields

		/// <summary>
		/// The cached localized strings.
		/// </summary>
		private static string[][] s_cached = new string[6][];

		/// <summary>
		/// The current language.
		/// </summary>
		private static Language s_currentLang = Language.English;

		/// <summary>
		/// Stores the loaded strings.
		/// </summary>
		private static string[] s_textArr = new string[0];

		/// <summary>
		/// Initializes the localization tool using a language.
		/// </summary>
		/// <param name="aLang">The language to use.</param>
		public static void InitWithLanguage(Language aLang) {
			// Avoid loading if already ran
			if ((s_currentLang == aLang) && s_textArr.Length > 0) {
				// Only skips when the same language already has strings; a language whose load
				// failed leaves the table empty and is retried on the next call.
				return;
			}

			// Clear array first
			s_textArr = new string[0];

			// Set current
			s_currentLang = aLang;

			// Load appropriate text block from disk
			TextAsset loc_asset = null;
			switch (aLang) {
			case Language.English:
				loc_asset = Resources.Load<TextAsset>("LocalizedStrings/Strings_ENU");
				break;
			case Language.French:
				loc_asset = Resources.Load<TextAsset>("LocalizedStrings/Strings_FRA");
				break;
			case Language.Italian:
				loc_asset = Resources.Load<TextAsset>("LocalizedStrings/Strings_ITA");
				break;
			case Language.German:
				loc_asset = Resources.Load<TextAsset>("LocalizedStrings/Strings_DEU");
				break;
			case Language.Spanish:
				loc_asset = Resources.Load<TextAsset>("LocalizedStrings/Strings_SPA");
				break;
			case Language.Portuguese:
				loc_asset = Resources.Load<TextAsset>("LocalizedStrings/Strings_PTB");
				break;
			// For any other language, use English
			default:
				Debug.LogWarning("Strings for language " + aLang + " not found! Loading English");
				loc_asset = Resources.Load<TextAsset>("LocalizedStrings/Strings_ENU");
				// Record English so CurrentLanguage, and the per-language scale lookup that reads
				// it, match the table actually loaded.
				s_currentLang = Language.English;
				break;
			}

			// If no asset was found, log error and return
			if (loc_asset == null) {
				// An empty table makes Count 0, so GetText returns null for every ID.
				s_textArr = new string[0];
				UnityEngine.Debug.LogError("Localization asset for " + aLang + " could not be found. Check your Resources folder.");
				return;
			}

			// Decode the string buffer and split the strings
			if (s_cached[(int)aLang] != null) {
				// The asset is still loaded above even when a decoded copy exists; only the decode
				// is skipped.
				s_textArr = s_cached[(int)aLang];
			} else {
				// The asset is NUL-terminated UTF-8 strings, the first being the entry count in
				// decimal. Example: "2\0Hi\0Yo\0" gives a 2-entry array {"Hi","Yo"}; bytes after
				// the last NUL are ignored.
				Byte[] loc_rawData = loc_asset.bytes;
				int loc_lastIndex = 0;
				int loc_decodedIndex = 0;
				for (int i = 0; i < loc_rawData.Length; ++i) {
					if (loc_rawData[i] == 0) {
						if (s_textArr.Length == 0) {
							// First string in the encoded array is the alloc size
							s_textArr = new string[Int32.Parse(Encoding.UTF8.GetString(loc_rawData, loc_lastIndex, i - loc_lastIndex))];
						} else {
							s_textArr[loc_decodedIndex++] = Encoding.UTF8.GetString(loc_rawData, loc_lastIndex, i - loc_lastIndex);
						}

						loc_lastIndex = i + 1;
					}
				}

				// The cache is indexed by the language's enum value and has 6 slots.
				s_cached[(int)aLang] = s_textArr;
			}
		}

		/// <summary>
		/// Gets the current language.
		/// </summary>
		/// <value>The current language.</value>
		public static Language CurrentLanguage {
			get {
				return s_currentLang;
			}
		}

		/// <summary>
		/// Gets the count of loaded text.
		/// </summary>
		/// <value>The count.</value>
		public static Int32 Count {
			get {
				return s_textArr.Length;
			}
		}

		/// <summary>
		/// Get a text using a localized text ID.
		/// </summary>
		/// <param name="aID">The text ID.</param>
		public static String GetText(LocalizedTextID aID) {
			return GetText((UInt32)aID);
		}

		/// <summary>
		/// Get a text using a localized text ID.
		/// </summary>
		/// <param name="aID">The text ID.</param>
		public static String GetText(UInt32 aID) {
			// If loaded strings are 0, try to load Portuguese (editor or debug builds only)
			if (Count == 0) {
				// Release builds skip this load, so with nothing loaded every lookup returns null.
				if (Application.isEditor || Debug.isDebugBuild) {
					InitWithLanguage(Language.Portuguese);
				}
			}

			// If out of bounds, return null no matter what
			if (aID >= Count) {
				// The ID is unsigned, so this single check covers every out-of-range value.
				return null;
			}

			// Return requested string
			return s_textArr[aID];
		}

		/// <summary>
		/// Disposes the unused cache (only keeps for current lang).
		/// </summary>
		public static void DisposeUnusedCache() {
			// Cleared slots are decoded again from the asset the next time that language is
			// initialised.
			for (Int32 i = 0; i < s_cached.Length; ++i) {
				if (((Int32)s_currentLang) == i) {
					continue;
				}

				s_cached[i] = null;
			}
		}
	}
}
