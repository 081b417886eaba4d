/*
 * Runs the online lobby screen. It connects to Photon if needed, lists open, visible rooms with
 * fewer than four players a page at a time, and lets the player create a room by typed name or
 * join a listed one. Progress and errors share one popup whose title, shadow title and text are
 * set and committed together. Update polls input and the room list every frame and, while
 * connecting, shows only the connecting popup. A slot answer for this player stores the slot and
 * room name and loads CharacterSelect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Platform;

public class NetworkCreateJoinRoom : MonoBehaviour {
	
	/// <summary>
	/// Set before each create or join request so the popup text and RoomCreatedSuccessfulEvent can
	/// use it.
	/// </summary>
	public string curruntRoomName;
	public tk2dUITextInput roomInputField;
	
	public tk2dTextMesh[] listRoomJoinBtn;
	public GameObject prevBtn;
	public GameObject nextBtn;
	
	public GameObject roomNotFound;
	/// <summary>
	/// True while BlinkRoomsNotFoundLabel runs; Update checks it so only one blink coroutine is
	/// started.
	/// </summary>
	public bool showMessageRoomNotFound;
	
	private RoomInfo[] rooms;
	/// <summary>
	/// Index of the first room shown, not a page number; it moves in steps of
	/// listRoomJoinBtn.Length.
	/// </summary>
	public int currentPage;
	
	public GameObject popUp;
	public tk2dTextMesh popUpDescTxt;
	public tk2dTextMesh popUpTitleTxt;
	public tk2dTextMesh popUpTitleShadowTxt;
	public GameObject popUpBtn;
	
	private MasterInput masterInput;
	private IPlatformInput input;
	
	/// <summary>
	/// Set when Start begins connecting and cleared in ConnectionCallback; while set and not
	/// connected, Update keeps the connecting popup up.
	/// </summary>
	private bool showConnecting;

	void OnEnable(){
		PhotonManager.OnRoomCreatedJoinedFailedEvent += CreatedOrJoinedRoomFailedEvent;
		PhotonManager.OnPlayerPropertiesChangedEvent += PlayerTryingJoinOnRoomEvent;
		PhotonManager.OnRoomErrorMsg += OnRoomErrorCallback;
		NetworkEventManager.OnPlayerSlotRequestEvent += RoomCreatedSuccessfulEvent;
	}
	
	void OnDisable()
	{
		PhotonManager.OnRoomCreatedJoinedFailedEvent -= CreatedOrJoinedRoomFailedEvent;
		PhotonManager.OnPlayerPropertiesChangedEvent -= PlayerTryingJoinOnRoomEvent;
		PhotonManager.OnRoomErrorMsg -= OnRoomErrorCallback;
		NetworkEventManager.OnPlayerSlotRequestEvent -= RoomCreatedSuccessfulEvent;
	}
		
	// Use this for initialization
	void Awake () {
		
		curruntRoomName = string.Empty;
		// Marking the session online keeps objects such as NetworkComboShop from destroying
		// themselves in Awake.
		GameState.isOnline = true;
		popUp.SetActive(false);
		
		// With no level chosen, Level01 is used for both the mode and the next level.
		if (string.IsNullOrEmpty(SaveScreenController.NextLevel))
		{
			GameState.currentLocalGameMode = "Level01";
			SaveScreenController.NextLevel = "Level01";
		}
	}
	
	void OnDestroy()
	{
	}
	
	void Start()
	{
		GUIState.IsAllInputBlocked = false;
		
		// SimulateClick runs on the field a tenth of a second later rather than at once.
		roomInputField.Invoke ("SimulateClick", 0.1f);
		
		if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
		{
			PhotonManager.Connect(ConnectionCallback);
			showConnecting = true;
		}
		
		// rooms is still null here, so the label blinks until Update finds a non-empty list.
		StartCoroutine(BlinkRoomsNotFoundLabel());
		
		if(PhotonNetwork.player.customProperties != null)
		{
			/* Garante que esse player esta limpo da sala que se encontra, por causa do Disconnect que pode dar durante o Coding */
			ExitGames.Client.Photon.Hashtable playerProp = new ExitGames.Client.Photon.Hashtable();
			foreach(object key in PhotonNetwork.player.customProperties.Keys)
			{
				playerProp.Add(key, null);
			}
			PhotonNetwork.player.SetCustomProperties(playerProp);
		}
		
		masterInput = PlatformEnvironment.GetMasterInput();
		masterInput.GenerateCommonKeyInputEvents(true);
	}
	
	void ConnectionCallback(bool sucess, string msg)
	{
		popUpBtn.SetActive(true);
		// The title is set to the error text even on success, because the popup is closed right
		// away in that case.
		popUpTitleTxt.text = "Erro";
		popUpTitleShadowTxt.text = popUpTitleTxt.text;
		popUpTitleTxt.Commit();
		popUpTitleShadowTxt.Commit();
		showConnecting = false;
		
		if (sucess)
		{
			OnDismissPopup();
		}
		else
		{
			popUp.SetActive(true);
			popUpDescTxt.text = msg;
			popUpDescTxt.Commit();
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		masterInput.UpdatePressingInputs();
		// Back is ignored while the text field has focus; otherwise it closes an open popup or
		// returns to the title screen. Start joins the first listed room.
		if (masterInput.GUIBackPress (ref input)) {
			if (!roomInputField.IsFocus) {
				if (popUp.activeInHierarchy){
					
					OnDismissPopup();
				}
				else
				{
					BackMenu();
				}
				// Returning skips the room list refresh for this frame.
				return;
			}
		} else if (masterInput.StartPress (ref input)) {
			OnEnterRoomBtn1 ();
		}
		
		if (PhotonNetwork.connectionState != ConnectionState.Connected && showConnecting)
		{
			popUp.SetActive(true);
			popUpDescTxt.text = "Conectando...";
			popUpDescTxt.Commit();
			popUpTitleTxt.text = "Atenção";
			popUpTitleTxt.Commit();
			popUpTitleShadowTxt.text = popUpTitleTxt.text;
			popUpTitleShadowTxt.Commit();
			popUpBtn.SetActive(false);
			return;
		}
		
		// The list is rebuilt from Photon every frame, so rooms that fill up or close drop out on
		// their own.
		rooms = GetRoomsAvailable();
		
		#region "Caso não existam salas"
		if(roomNotFound == null) return;
		
		if(rooms.Length > 0)
		{
			roomNotFound.SetActive(false);
						
			int j = 0;
			// With three buttons, currentPage 3 and five rooms, the buttons show rooms 3 and 4 and
			// the third is hidden; next stays hidden since 5 - 3 is not more than 3, and prev
			// shows.
			for(int i = currentPage; i < listRoomJoinBtn.Length+currentPage; i++)
			{
				if(i < rooms.Length)
				{
					listRoomJoinBtn[j].transform.parent.gameObject.SetActive(true);
					listRoomJoinBtn[j].text = rooms[i].name;
					listRoomJoinBtn[j].Commit();
				}
				else
				{
					if(listRoomJoinBtn[j].transform.parent.gameObject.activeSelf)
						listRoomJoinBtn[j].transform.parent.gameObject.SetActive(false);
				}	
				j++;
			}
			
			if(currentPage > 0)
				prevBtn.SetActive(true);
			else
				prevBtn.SetActive(false);
			
			if((rooms.Length - currentPage) > listRoomJoinBtn.Length)
				nextBtn.SetActive(true);
			else
				nextBtn.SetActive(false);
		}
		else if(!showMessageRoomNotFound)
		{
			StartCoroutine(BlinkRoomsNotFoundLabel());	
		}
		#endregion
	}
	
	/* Metodo que recupera as salas disponiveis para jogar */
	RoomInfo[] GetRoomsAvailable()
	{
		RoomInfo[] rooms = PhotonNetwork.GetRoomList();
		
		List<RoomInfo> roomsAvailable = new List<RoomInfo>();
		for(int i = 0; i < rooms.Length; i++)
		{
			if(rooms[i].open && rooms[i].visible)
			{
				ExitGames.Client.Photon.Hashtable roomCP = rooms[i].customProperties;
				
				/* Controle da quantide de players que estao em jogo */
				if (roomCP.ContainsKey ("NumPlayers")) {
					// NumPlayers is read as an int; rooms with four or more are left out, and
					// rooms without the key are listed.
					int numPlayers = (int)roomCP["NumPlayers"];
					if (numPlayers < 4)
						roomsAvailable.Add (rooms [i]);
				}
				else
					roomsAvailable.Add(rooms[i]);
			}
		}
		return roomsAvailable.ToArray();
	}
	
	/* Metodo que eh chamado quando uma sala foi criada com sucesso */
	void RoomCreatedSuccessfulEvent(int slot, int photonPlayerId)
	{
		// The master's slot answer goes to every client; only a slot given to this player counts.
		if (PhotonNetwork.player.ID != photonPlayerId || slot < 0)
			return;
		
		// Static fields carry the slot and room name into CharacterSelect, since LoadLevel
		// replaces this scene.
		NetworkCharSelectOnRoom.SlotReserved = slot;
		NetworkCharSelectOnRoom.RoomName = curruntRoomName;
				
		PhotonNetwork.LoadLevel("CharacterSelect");
	}
	
	/* Metodo que eh chamado quando uma sala que foi tentado criar ou se conectar falhou */
	void CreatedOrJoinedRoomFailedEvent(string msg, PhotonManager.ErrorType aErrorType, IPlatformInput aInput)
	{
		// Shows msg in the popup with the dismiss button on; also called directly for local checks
		// such as an empty name.
		popUp.SetActive(true);
		popUpBtn.SetActive(true);
		popUpTitleTxt.text = "Erro";
		popUpTitleShadowTxt.text = popUpTitleTxt.text;
		popUpTitleTxt.Commit();
		popUpTitleShadowTxt.Commit();
		popUpDescTxt.text = msg;
		popUpDescTxt.Commit();
	}
	
	public void PlayerTryingJoinOnRoomEvent(PhotonPlayer photonPlayer, ExitGames.Client.Photon.Hashtable propertiesChanged)
	{
	}
	
	/* Metodo que eh chamado no click do botao de criar uma nova Room, 
	 * Ele verifica a conexao e cria ou entra na sala com o nome digitado. */
	void OnCreateRoomBtn()
	{		
		// The request is not sent while disconnected; the popup explains instead.
		if (PhotonNetwork.connectionState != ConnectionState.Connected)
		{
			CreatedOrJoinedRoomFailedEvent("Falha ao conectar ao servidor.\nVerifique sua conexão com a internet.", PhotonManager.ErrorType.Internet, null);
			return;						
		}
		
		if (!string.IsNullOrEmpty(roomInputField.Text))
		{
			curruntRoomName = roomInputField.Text;
						
			MsgCreatingRoom();
			// The second argument is true here and false in the join handlers.
			PhotonManager.CreateOrJoinToRoom(roomInputField.Text, true);
		}
		else
		{
			CreatedOrJoinedRoomFailedEvent("Por favor, digite um\nnome para a sala.", PhotonManager.ErrorType.RoomNameEmpty, null);
		}
	}
	
	/* Pega os botões dos rooms disponiveis na tela e
	 * caso o botao esteja ativo, ele entra na sala correspondente. */
	void OnEnterRoomBtn1()
	{
		// A button is active only when Update filled it with a room, so pressing an empty one does
		// nothing; Start also comes here.
		if (listRoomJoinBtn[0].transform.parent.gameObject.activeSelf)
		{
			curruntRoomName = listRoomJoinBtn[0].text;
			
			MsgJoingRoom();
			PhotonManager.CreateOrJoinToRoom(listRoomJoinBtn[0].text, false);
		}
	}
	
	void OnEnterRoomBtn2()
	{
		if (listRoomJoinBtn[1].transform.parent.gameObject.activeSelf)
		{
			curruntRoomName = listRoomJoinBtn[1].text;
			
			MsgJoingRoom();
			PhotonManager.CreateOrJoinToRoom(listRoomJoinBtn[1].text, false);
		}
	}
	
	void OnEnterRoomBtn3()
	{
		if (listRoomJoinBtn[2].transform.parent.gameObject.activeSelf)
		{
			curruntRoomName = listRoomJoinBtn[2].text;
			
			MsgJoingRoom();
			PhotonManager.CreateOrJoinToRoom(listRoomJoinBtn[2].text, false);
		}
	}
	
	/* Mensagem avisando que esta criando uma sala */
	void MsgCreatingRoom()
	{		
		popUp.SetActive(true);
		popUpDescTxt.text = "Criando sala " + curruntRoomName + "...";
		popUpDescTxt.Commit();
		popUpTitleTxt.text = "Atenção";
		popUpTitleTxt.Commit();
		popUpTitleShadowTxt.text = popUpTitleTxt.text;
		popUpTitleShadowTxt.Commit();
		popUpBtn.SetActive(false);
	}
	
	/* Mensagem avisando que esta entrando em alguma sala */
	void MsgJoingRoom()
	{		
		popUp.SetActive(true);
		popUpDescTxt.text = "Entrando na sala " + curruntRoomName + "...";
		popUpDescTxt.Commit();
		popUpTitleTxt.text = "Atenção";
		popUpTitleTxt.Commit();
		popUpTitleShadowTxt.text = popUpTitleTxt.text;
		popUpTitleShadowTxt.Commit();
		popUpBtn.SetActive(false);
	}

	void OnNextPageRoomsBtn()
	{
		// No bounds here; Update shows next and prev only when there are more rooms, which keeps
		// currentPage in range.
		currentPage += listRoomJoinBtn.Length;
	}
	
	void OnPrevPageRoomsBtn()
	{
		currentPage -= listRoomJoinBtn.Length;
	}
	
	/* Metodo que pisca o texto que mostra que nao existe mais nenhumma sala disponivel */
	IEnumerator BlinkRoomsNotFoundLabel()
	{
		showMessageRoomNotFound = true;
		bool visible = true;
		float remainingTime = 0.5f;
		// All room buttons and page buttons are hidden while the label blinks.
		prevBtn.SetActive(false);
		nextBtn.SetActive(false);
		
		for(int i = 0; i < listRoomJoinBtn.Length; i++)
			listRoomJoinBtn[i].transform.parent.gameObject.SetActive(false);
		
		// Toggles the label every half second until Update stores a non-empty rooms array.
		while (rooms == null || rooms.Length <= 0)
		{
			remainingTime -= Time.deltaTime;
			if (remainingTime < 0.0f)
			{
				// The label may be gone with the scene, so the coroutine stops instead of touching
				// it.
				if(roomNotFound == null) yield break;
				roomNotFound.SetActive(visible);
				visible = !visible;
				
				remainingTime = 0.5f;
			}
			yield return null;
		}
		if(roomNotFound != null) {
			roomNotFound.SetActive(false);		
		}
		showMessageRoomNotFound = false;
	}
	
	void OnDismissPopup() {
		popUp.SetActive(false);
	}
	
	void BackMenu(){
		PhotonNetwork.LoadLevel("TitleScreen");
	}
	
	void OnRoomErrorCallback(string msg, PhotonManager.ErrorType aErrorType)
	{
		// Room errors reuse the same failure popup.
		CreatedOrJoinedRoomFailedEvent(msg, aErrorType, null);
	}
}
