/*
 * Loads the scene named in the static nextLevel field, then clears it. When the field is empty, it
 * loads the title screen instead.
 */
using UnityEngine;

public class LoadingLevel : MonoBehaviour
{
	public static string nextLevel;

	void Start ()
	{
		if (string.IsNullOrEmpty(nextLevel))
		{
			PhotonNetwork.LoadLevel("TitleScreen");
		}
		else
		{
			PhotonNetwork.LoadLevel(nextLevel);
			// Clearing the field means a later visit without a new name falls back to the title
			// screen.
			nextLevel = string.Empty;
		}
	}

	void Update ()
	{
	}
}
