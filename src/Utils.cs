/*
 * Static helpers that detect a bonus scene among the loaded scenes and decode Base64 text.
 */
using UnityEngine.SceneManagement;
using System.Text;

using UnityEngine;

public class Utils : MonoBehaviour {

	public Utils() {
	}

	/// <summary>
	/// The first loaded scene named Level07 or Level08 gives LevelEX1 or LevelEX2. If neither is
	/// loaded, the result is Level1.
	/// </summary>
	public static GameState.Level IsPlayingInBonusLevel() {
		GameState.Level isInBonusLevel = GameState.Level.Level1;
		for (int i = 0; i < SceneManager.sceneCount; i++) {
			if (SceneManager.GetSceneAt(i).name == "Level07" || SceneManager.GetSceneAt(i).name == "Level08") {
				if (SceneManager.GetSceneAt(i).name == "Level07") {
					isInBonusLevel = GameState.Level.LevelEX1;
				} else {
					isInBonusLevel = GameState.Level.LevelEX2;
				}
				break;
			}
		}
		return isInBonusLevel;
	}

	/// <summary>
	/// Decodes the Base64 text and reads the bytes with the platform default encoding; invalid
	/// Base64 throws FormatException.
	/// </summary>
	public static string FromBase64String(string path){
		byte[] bytes = System.Convert.FromBase64String (path);
		string text = Encoding.Default.GetString(bytes);
		return text;
	}
}
