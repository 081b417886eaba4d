/*
 * Loads a scene through Photon. For Level or Versus targets it first destroys the menu music
 * player.
 */
using UnityEngine;

public class LevelSelectController : MonoBehaviour {

	public void LoadLevel(string aLevelName)
	{		
		if (aLevelName.StartsWith ("Level") || aLevelName.StartsWith ("Versus")) {
            if (AudioPlayerMenus.Instance != null) {
                Destroy(AudioPlayerMenus.Instance.gameObject);
            }
		}

        PhotonNetwork.LoadLevel (aLevelName);
	}
}
