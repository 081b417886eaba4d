/*
 * On Start, it looks up a StageController in the scene when none is assigned and stops if none
 * exists. Past that point it continues only on the Photon master client, or always when the game
 * is offline.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemSceneManager : MonoBehaviour {

	public StageController stageController_controller;

	public List<Item> list_itens = new List<Item>();
	public List<ItemContainer> list_container = new List<ItemContainer>();
	
	public void Start () {
	
		// Se não tem stage controller atribuído tenta encontrar um.
		if(stageController_controller == null) {
			stageController_controller = FindObjectOfType<StageController>();
		}

		// Se ainda não foi atribuído nenhum stage controller, aborta.
		if(stageController_controller == null) {
			return;
		}

		// Offline play has no master client, so the local instance takes that role; online, only
		// the client Photon reports as master does.
		bool isMasterClient = false;

		if(GameState.isOnline) {

			if(PhotonNetwork.isMasterClient) {
				isMasterClient = true;
			}

		}
		else {

			isMasterClient = true;

		}

		if(isMasterClient == false) {
			return;
		}

		foreach(Item item in list_itens) {
			
			if(item == null) {
				continue;
			}
		}

		foreach(ItemContainer container in list_container) {
			
			if(container == null) {
				continue;
			}
		}
	}
}
