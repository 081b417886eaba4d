/*
 * Relays each player's combo shop activity between clients through Photon custom properties. A
 * local change is packed by ComboShopInfo into eleven semicolon-separated integers and set on the
 * player as ShopPlayerSlotChange. The master client copies that string into the room property
 * ShopPlayerSlot_<slot> and clears the player entry. Every client then gets the room change,
 * parses it back and replays it on the matching ShopSlot, but only for slots that are not local.
 * m_playersInfo holds the last known state per slot; it is created in Start and filled by Init, so
 * Init must come after Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Platform;
using System;


public class ComboShopInfo
{
	public int slot;
	public int totalScore;
	public int state;
	/// <summary>
	/// 1 marks a player on this machine and 0 a player driven by NetworkDummyInput, as set in Init.
	/// </summary>
	public int local;		
	public int shopItemIdx ;
	public int toBuyItem;
	public int confirmBuyItem;
	public int blitzPunch;
	public int blitzKick;
	public int comboPunch;
	public int comboKick;
	
	public ComboShopInfo(){
		
	}
	
	public ComboShopInfo(string[] comboShopInfo)
	{
		// Expects at least eleven parts in the order ToString writes them; a short array or a
		// non-number throws, which is why callers check with TryParseShopInfo first.
		slot = int.Parse(comboShopInfo[0]);
		totalScore = int.Parse(comboShopInfo[1]);
		state = int.Parse(comboShopInfo[2]);
		local = int.Parse(comboShopInfo[3]);
		shopItemIdx = int.Parse(comboShopInfo[4]);
		toBuyItem = int.Parse(comboShopInfo[5]);
		confirmBuyItem = int.Parse(comboShopInfo[6]);
		blitzPunch = int.Parse(comboShopInfo[7]);
		blitzKick = int.Parse(comboShopInfo[8]);
		comboPunch = int.Parse(comboShopInfo[9]);
		comboKick = int.Parse(comboShopInfo[10]);
	}

	public bool IsPlayerLocal
	{
		get{
			// Only the exact value 1 counts as local.
			return local == 1;
		}
	}
	
	public override string ToString()
	{
		// This field order is the wire format, e.g. slot 2 with score 150 in state 3 gives
		// "2;150;3;0;1;4;0;1;0;2;0", and the first field is read back as the slot.
		string s = slot.ToString() + ";" + totalScore.ToString() +";"+ state.ToString() +";"+ local.ToString()+ ";" + shopItemIdx.ToString() + ";" + toBuyItem.ToString() +
		";" + confirmBuyItem.ToString() + ";" + blitzPunch.ToString() + ";" + blitzKick.ToString() + ";" + comboPunch.ToString() + ";" + comboKick.ToString();
		
		return s;
	}
	
	public override bool Equals ( object other )
	{
		// The local flag is not compared, so two infos that differ only there count as equal.
		if (other == null || !(other is ComboShopInfo))
			return false;
		
		ComboShopInfo comboShopInfo = other as ComboShopInfo;
		
		// Any difference in the other ten fields makes them unequal; OnRoomPropertiesChanged uses
		// this to skip echoes of the state it already has.
		if (slot != comboShopInfo.slot || 
			totalScore != comboShopInfo.totalScore ||
			state != comboShopInfo.state ||
			shopItemIdx !=  comboShopInfo.shopItemIdx ||
			toBuyItem != comboShopInfo.toBuyItem ||
			confirmBuyItem != comboShopInfo.confirmBuyItem || 
			blitzPunch != comboShopInfo.blitzPunch || 
			blitzKick != comboShopInfo.blitzKick ||
			comboPunch != comboShopInfo.comboPunch ||
			comboKick != comboShopInfo.comboKick)
			return false;

		return true;
	}
}

public class NetworkComboShop : MonoBehaviour {
	
	/// <summary>
	/// Keyed by "ShopPlayerSlot_" + slot, the same names used for room properties, so a changed
	/// room key can be looked up here directly.
	/// </summary>
	public Dictionary<string, ComboShopInfo> m_playersInfo;
	public GameSession m_gameSession;
	public ComboShopGUI m_gui;
	 
	void OnEnable(){
		PhotonManager.OnPlayerPropertiesChangedEvent += OnPlayerPropertiesChanged;
		PhotonManager.OnRoomPropertiesChangedEvent += OnRoomPropertiesChanged;
		ShopSlot.OnChangeShopEvent += OnChangeShop;
	}
	
	void OnDisable()
	{
		PhotonManager.OnPlayerPropertiesChangedEvent -= OnPlayerPropertiesChanged;
		PhotonManager.OnRoomPropertiesChangedEvent -= OnRoomPropertiesChanged;
		ShopSlot.OnChangeShopEvent -= OnChangeShop;
	}
	

	/// <summary>
	/// Offline the object is destroyed; Start repeats the check, so its setup also happens only
	/// online.
	/// </summary>
	void Awake()
	{
		if (!GameState.isOnline)
			Destroy(transform.gameObject);
	}
	
	void Start () {
		if (GameState.isOnline)
		{
			m_gameSession = FindObjectOfType<GameSession>();
			m_playersInfo = new Dictionary<string, ComboShopInfo>();
			m_gui = FindObjectOfType<ComboShopGUI>();
		}		
	}
	   
 	/// <summary>
 	/// Builds one entry per InGame slot, using the slot index as the first shopItemIdx. Calling it
 	/// twice without a new dictionary throws on the duplicate key in Add.
 	/// </summary>
 	public void Init(ComboShopGUI comboShopGUI)
	{
		m_gui = comboShopGUI;
		
		//Setando os players
		for (int i = 0; i < comboShopGUI.shopSlot.Length; i++) {
			PlayerSlot player = comboShopGUI.shopSlot[i].CurrentPlayerSlot;
			if (player.SlotState == PlayerSlot.PlayableState.InGame) {
				ComboShopInfo comboShopInfo = new ComboShopInfo ();
				comboShopInfo.slot = i;
				comboShopInfo.totalScore = player.TotalScore;
				comboShopInfo.state = (int)comboShopGUI.shopSlot [i].CurrentViewState;
				comboShopInfo.local = player.AssignedInput is NetworkDummyInput ? 0 : 1;
				comboShopInfo.shopItemIdx = i;
				
				// Buy counts are taken from the slot's existing info, so a player keeps earlier
				// purchases when the shop opens again.
				if (comboShopGUI.shopSlot [i].CurrentComboShoInfo != null) {
					comboShopInfo.blitzKick = comboShopGUI.shopSlot [i].CurrentComboShoInfo.blitzKick;
					comboShopInfo.blitzPunch = comboShopGUI.shopSlot [i].CurrentComboShoInfo.blitzPunch;
					comboShopInfo.comboKick = comboShopGUI.shopSlot [i].CurrentComboShoInfo.comboKick;
					comboShopInfo.comboPunch = comboShopGUI.shopSlot [i].CurrentComboShoInfo.comboPunch;
				}
				
				// The GUI slot and m_playersInfo share this one object, so later writes through
				// either are seen by both.
				comboShopGUI.shopSlot [i].CurrentComboShoInfo = comboShopInfo;
				
				m_playersInfo.Add ("ShopPlayerSlot_" + comboShopInfo.slot, comboShopInfo);				
				// A local player is reset to state 0 and broadcast at once, so other clients start
				// this slot in the initial state.
				if (comboShopInfo.IsPlayerLocal) {
					comboShopInfo.state = 0;
					OnChangeShop (comboShopInfo);
				}
			} 
		}
	}
	
	//Recebe o evento quando e feito um shop
	private void OnChangeShop(ComboShopInfo comboShopInfo)
	{
		Debug.Log("OnChangeShop: Enviando: " + comboShopInfo.ToString());
		// Only the shop fields are copied; slot, totalScore and local keep the values from Init.
		string key = "ShopPlayerSlot_" + comboShopInfo.slot;
		if(m_playersInfo.ContainsKey(key))
		{
			m_playersInfo[key].shopItemIdx = comboShopInfo.shopItemIdx;
			m_playersInfo[key].state = comboShopInfo.state;
			m_playersInfo[key].toBuyItem = comboShopInfo.toBuyItem;
			m_playersInfo[key].confirmBuyItem = comboShopInfo.confirmBuyItem;
			m_playersInfo[key].blitzKick = comboShopInfo.blitzKick;
			m_playersInfo[key].blitzPunch = comboShopInfo.blitzPunch;
			m_playersInfo[key].comboKick = comboShopInfo.comboKick;
			m_playersInfo[key].comboPunch = comboShopInfo.comboPunch;
		}
		
		/* Cria e Envia o Custom Property que este player Mudou de Shop */
		ExitGames.Client.Photon.Hashtable playerCP = PhotonNetwork.player.customProperties;
		
		// The slot needs an entry from Init, since the string sent is built from
		// m_playersInfo[key]; each change overwrites the previous request.
		if (playerCP.ContainsKey("ShopPlayerSlotChange"))
			playerCP["ShopPlayerSlotChange"] = m_playersInfo[key].ToString();
		else
			playerCP.Add("ShopPlayerSlotChange", m_playersInfo[key].ToString());
		
		PhotonNetwork.player.SetCustomProperties(playerCP);
	}
	
	/* Evento que é disparado qunado um player seta seu Custom Properties.
	 * Quando setado os Custom Properties dos players, ele faz esses Custom Properties serem locais, ou seja,
	 * vai aparecer que o Local também setou seu Custom Properties la no cliente do outro player para este mesmo
	 * Custom Properties (Alvo = OthersPlayer not in Room/OthersPlayer In Room). */
	private void OnPlayerPropertiesChanged(PhotonPlayer photonPlayer, ExitGames.Client.Photon.Hashtable propertiesChanged)
	{
		ExitGames.Client.Photon.Hashtable playerCP = photonPlayer.customProperties;
		// Only the master moves requests into room properties; other clients ignore player
		// property changes here.
		if (PhotonNetwork.isMasterClient)
		{
			ExitGames.Client.Photon.Hashtable roomCP = PhotonNetwork.room.customProperties;
			
			//Controla as mudancas de shop			
			if (propertiesChanged.ContainsKey("ShopPlayerSlotChange") && propertiesChanged["ShopPlayerSlotChange"] != null) {
				string playerShopInfo = propertiesChanged["ShopPlayerSlotChange"] as string;
				if (!string.IsNullOrEmpty(playerShopInfo))
				{
					string[] strings = playerShopInfo.Split(';');
					// For "2;150;..." the slot is "2", giving the room key ShopPlayerSlot_2.
					string palyerSlot = strings[0];
					
					//Atualizar nas RoomProperties
					string key = "ShopPlayerSlot_" + palyerSlot;
					// The string is stored unchanged, so room values keep the format
					// ComboShopInfo.ToString writes.
					if (roomCP.ContainsKey(key))
						roomCP[key] = playerShopInfo;
					else
                    	roomCP.Add(key, playerShopInfo);
					
					PhotonNetwork.room.SetCustomProperties(roomCP);
					
					// Nulling the request fires this handler again, but the null check above skips
					// that second call.
					playerCP["ShopPlayerSlotChange"] = null;
					photonPlayer.SetCustomProperties(playerCP);
				}
			}
		}
	}
	
	/* Metodo que recebe a chamada quando o MasterClient modificar alguma Propriedade da Sala, qualquer um das setada
	 * Ele vai ver qual das Property foi alterado e configurar esse player ou srv para o que este cliente esta vendo,
	 * para que assim tudo do jogo fique consistente.
 	 * Ou seja, isso eh chamado por todos, todos recebem essa notificacao. */
	private void OnRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesChanged)
	{
		// Keys are copied into a list first so the table is not enumerated while being read.
		List<object> keys = new List<object>(propertiesChanged.Keys);
		for(int i = 0; i < keys.Count; i++)
		{
			if(keys[i] is string)
			{
				string propertyChanged = (string)keys[i];
				
				if("NumPlayers" == propertyChanged)
					continue;
				
				if(!propertyChanged.StartsWith("ShopPlayerSlot_"))
					continue;
				
				// Slots nulled by ClearProperties arrive here as null or empty and are skipped.
				string playerShopInfoStr = propertiesChanged[propertyChanged] as string;
				if(string.IsNullOrEmpty(playerShopInfoStr)) 
					continue;
				
				Debug.Log("OnRoomPropertiesChanged: " + playerShopInfoStr);

				string[] playerInfos = playerShopInfoStr.Split(';');
				ComboShopInfo comboShopInfo;
				// A malformed string is dropped instead of throwing inside the event handler.
				if (!TryParseShopInfo(playerInfos, out comboShopInfo))
					continue;

				if (m_playersInfo.ContainsKey(propertyChanged))
				{
					ComboShopInfo currentShopInfo = m_playersInfo[propertyChanged];					
					// Local slots are skipped because this client already applied its own changes;
					// the room echo would replay them.
					if (!currentShopInfo.IsPlayerLocal) {
						//Faz o evento apenas se houve mudanca de estado
						if(currentShopInfo.Equals(comboShopInfo)) continue;						
						
						// New buy counts reach the GUI's info before the state switch, so every
						// case below sees them.
						m_gui.shopSlot[currentShopInfo.slot].CurrentComboShoInfo.blitzKick = comboShopInfo.blitzKick;
						m_gui.shopSlot[currentShopInfo.slot].CurrentComboShoInfo.blitzPunch = comboShopInfo.blitzPunch;
						m_gui.shopSlot[currentShopInfo.slot].CurrentComboShoInfo.comboKick = comboShopInfo.comboKick;
						m_gui.shopSlot[currentShopInfo.slot].CurrentComboShoInfo.comboPunch = comboShopInfo.comboPunch;
						
						// States 1 and any value not listed only update the counts and the stored
						// entry. For example, state 3 with toBuyItem 4 and confirmBuyItem 0
						// prepares item 4 and sets the confirm menu to 0.
						switch (comboShopInfo.state) {
						case 0://Inicial
								// Points the GUI slot back at the stored entry; the fields written
								// into that same object after the switch then reach the GUI as
								// well.
								m_gui.shopSlot [currentShopInfo.slot].CurrentComboShoInfo = currentShopInfo;
								break;
						case 2: //Selecionando Item
							m_gui.shopSlot [currentShopInfo.slot].ChangeItem (comboShopInfo.shopItemIdx);
							break;
						case 3: //Selecete Buy
							m_gui.shopSlot [currentShopInfo.slot].PrepareItemToBy ((ComboShopController.ComboItem)comboShopInfo.toBuyItem);
							m_gui.shopSlot [currentShopInfo.slot].SetConfirmMenuItem (comboShopInfo.confirmBuyItem);
							break;
						case 4: //Buy Confirmed
							m_gui.shopSlot [currentShopInfo.slot].ConfirmBuyItem ((ComboShopController.ComboItem)comboShopInfo.toBuyItem, comboShopInfo.confirmBuyItem, comboShopInfo.shopItemIdx);
							break;
						case 5: //Buy Canceled
							m_gui.shopSlot [currentShopInfo.slot].CancelBuy (comboShopInfo.confirmBuyItem, comboShopInfo.shopItemIdx);
							break;
						case 6: // Ready to Play
							// The state number is cast straight to ShopSlot.ViewState, so these
							// numbers must match that enum.
							m_gui.shopSlot [currentShopInfo.slot].ChangeViewState ((ShopSlot.ViewState)comboShopInfo.state);
							break;
						}

						// Stored last so the next Equals check compares against this update.
						m_playersInfo[propertyChanged].shopItemIdx = comboShopInfo.shopItemIdx;
						m_playersInfo[propertyChanged].state = comboShopInfo.state;
						m_playersInfo[propertyChanged].toBuyItem = comboShopInfo.toBuyItem;
						m_playersInfo[propertyChanged].confirmBuyItem = comboShopInfo.confirmBuyItem;
						m_playersInfo[propertyChanged].blitzKick = comboShopInfo.blitzKick;
						m_playersInfo[propertyChanged].blitzPunch = comboShopInfo.blitzPunch;
						m_playersInfo[propertyChanged].comboKick = comboShopInfo.comboKick;
						m_playersInfo[propertyChanged].comboPunch = comboShopInfo.comboPunch;
					} 
				}
			}
		}
	}
	
	private static bool TryParseShopInfo(string[] parts, out ComboShopInfo info)
	{
		info = null;
		// All of the first eleven parts must parse before the constructor runs, since its
		// int.Parse would throw; parts beyond eleven are ignored.
		if (parts == null || parts.Length < 11)
			return false;
		int value;
		for (int i = 0; i < 11; i++)
			if (!int.TryParse(parts[i], out value))
				return false;
		info = new ComboShopInfo(parts);
		return true;
	}
	
	public void ClearProperties()
	{
		ExitGames.Client.Photon.Hashtable playerCP = PhotonNetwork.player.customProperties;
		// Local slot keys are nulled in this player's own properties.
		foreach(string key in m_playersInfo.Keys)
		{	
			if(m_playersInfo[key].IsPlayerLocal)
			{
				int slot = m_playersInfo[key].slot;
				string playerKey = "ShopPlayerSlot_" + slot;
				if(playerCP.ContainsKey(playerKey))
					playerCP[playerKey] = null;
			}
		}
		
		if(playerCP.ContainsKey("ShopPlayerSlotChange"))
			playerCP["ShopPlayerSlotChange"] = null;
		
		// Only the master writes room shop keys, so only the master nulls them, for slots 0
		// through 3.
		if(PhotonNetwork.isMasterClient)
		{
			ExitGames.Client.Photon.Hashtable roomCP = PhotonNetwork.room.customProperties;
			for (int i = 0; i < 4; i++) {
				string key = "ShopPlayerSlot_" + i;
				if (roomCP.ContainsKey (key))
					roomCP [key] = null;
			}
			PhotonNetwork.room.SetCustomProperties(roomCP);
		}
		// Player properties are sent whether or not this client is master.
		PhotonNetwork.player.SetCustomProperties(playerCP);
	}
}
