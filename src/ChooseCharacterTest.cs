/*
 * Calls PhotonManager.ChooseCharater with the inspector's slot and characterID whenever Return is
 * pressed.
 */
using UnityEngine;
using System.Collections;

public class ChooseCharacterTest : MonoBehaviour
{
	public int slot;
	public int characterID;
	public Hashtable hash;
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Return))
		{
			PhotonManager.ChooseCharater(slot, characterID);
		}
	}
	
}
