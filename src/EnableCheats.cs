/*
 * Lets a scene start at a chosen point instead of its first event. When the inspector flag is set,
 * Start places the camera and its target at CameraPosition, applies camera limit overrides,
 * switches listed objects off and on, and can free players from screen and lane limits. Update
 * then waits for the in-game GUI to reach Main, runs this object's cutscene, unlocks local players
 * and moves them to their spawns. One second later a coroutine resumes camera processing and
 * starts the event cutscene at a chosen action. Two static fields share the override flag and the
 * wave-skip ID with other classes.
 */
using UnityEngine;
using System.Collections;

public class EnableCheats : MonoBehaviour {
	//variáveis para deixar a Main Camera e o Target Lock da fase habilitados. A cena inteira começa adiantada.
	private CameraController cam_mainCamera;
	private CameraTargetController m_camTarget;
	private InGameGUI inGameGUI;
	
	//variáveis para iniciar a partida
	private bool gameStarted;
	private GameSession m_gameSession;
	private AC.Cutscene m_cutscene;

	[Tooltip("Defina um evento/cutscene para a cena já começar nele")]
	[SerializeField] public bool m_overrideFirstEvent = false;
	/// <summary>
	/// Switched on one second after the GUI reaches Main, and its cutscene is started at
	/// StartCutsceneAtAction.
	/// </summary>
	public GameObject EventGameObject;
	public int StartCutsceneAtAction = 0;
    
    /// <summary>
    /// Only x is used; y is forced to 0 and z is kept from each object that moves.
    /// </summary>
    public Vector3 CameraPosition = Vector3.zero;
    /// <summary>
    /// Zero keeps the camera's own limit, and any other value replaces it, so a limit of exactly 0
    /// can't be set here.
    /// </summary>
    public int OverrideCameraLeftLimits = 0;
    public int OverrideCameraRightLimits = 0;
	
	/// <summary>
	/// A null spawn leaves that player where it already is.
	/// </summary>
	public Transform PlayerOneSpawnPosition = null;
	public Transform PlayerTwoSpawnPosition = null;
	public Transform PlayerThreeSpawnPosition = null;
	public Transform PlayerFourSpawnPosition = null;
	
	public bool StartWithDisabledPlayers = false;
	
	public GameObject[] DeactivateOnStart = null;
	public GameObject[] ActivateOnStart = null;

	/// <summary>
	/// Set from the inspector flag in Awake. If several instances exist, the last one to run Awake
	/// decides the value.
	/// </summary>
	public static bool OverrideFirstEvent = false;
	
	
	/// <summary>
	/// Copied into IgnoreWavesWithIDLessThan only when the start is overridden.
	/// </summary>
	public int _IgnoreWavesUntilThisID = -1;	

	public static int IgnoreWavesWithIDLessThan = -1;

	private void Awake()
	{
		OverrideFirstEvent = m_overrideFirstEvent;
		// Static fields outlive scene loads, so the value is reset here on every load.
		IgnoreWavesWithIDLessThan = -1;
	}

	// Use this for initialization
	void Start () {
		
		gameStarted = false;
		
		m_gameSession= GameObject.FindObjectOfType(typeof(GameSession)) as GameSession;
		m_camTarget = GameObject.FindObjectOfType (typeof(CameraTargetController)) as CameraTargetController;
		cam_mainCamera = GameObject.FindObjectOfType (typeof(CameraController)) as CameraController;
		inGameGUI = GameObject.FindObjectOfType (typeof(InGameGUI)) as InGameGUI;
		m_cutscene = GetComponent<AC.Cutscene>();	//Armazena a cutscene do objeto
		
		// Reads the static flag that this instance's own Awake has just set.
		if(OverrideFirstEvent == true){
			OverrideStartEvent();
		}

	}


	public void OverrideStartEvent()
	{
		IgnoreWavesWithIDLessThan = _IgnoreWavesUntilThisID;

		GUIState.IsAllInputBlocked = false;
		
		if(m_camTarget != null) {
			// The target and the camera stay paused until EnableCamera runs, one second after the
			// GUI reaches Main.
			m_camTarget.PauseProcessing(true);
		}
		if(cam_mainCamera != null) {
			cam_mainCamera.b_ignoreAnyProcessing = true;
		}
		
		if(EventGameObject != null) {
			Debug.Log ("[StageController] Overriding start event with event: " + EventGameObject.name);
		}
        
        Vector3 targetPos = CameraPosition;
        // The camera always lands at height 0, whatever CameraPosition.y holds.
        targetPos.y = 0;
        
		if(cam_mainCamera != null) {
            targetPos.z = cam_mainCamera.transform.position.z;
            cam_mainCamera.transform.position = targetPos;
		}
		if(m_camTarget != null) {
			//Pega informações de área de jogo
			StageReferences sRef = Camera.main.GetComponent<StageReferences>();
            // Shifts the target right by half the play area's width. For example, anchors at x -8
            // and 8 make the area 16 wide, so camera x 10 puts the target at 18.
            targetPos.x += Mathf.Abs(sRef.anchor_lowerLeft.transform.position.x - sRef.anchor_upperRight.transform.position.x) / 2;
            targetPos.z = m_camTarget.transform.position.z;
            m_camTarget.transform.position = targetPos;
		}
		
        if(OverrideCameraLeftLimits != 0)
        {
            cam_mainCamera.f_limitLeft = OverrideCameraLeftLimits;
        }
        
        if(OverrideCameraRightLimits != 0)
        {
            cam_mainCamera.f_limitRight = OverrideCameraRightLimits;
        }
		
		// Entries are used without null checks, so every slot of both arrays must be filled.
		if( DeactivateOnStart != null) {
			for(int i = 0; i < DeactivateOnStart.Length; ++i) {
				DeactivateOnStart[i].SetActive(false);
			}
		}
		
		if( ActivateOnStart != null ) {
			for(int i = 0; i < ActivateOnStart.Length; ++i) {
				ActivateOnStart[i].SetActive(true);
				// For objects with VisibleInFrustum, that component is switched off. When it has
				// no TurnOnReceiver, the object is sent Interact directly.
				VisibleInFrustum vif = ActivateOnStart[i].GetComponent<VisibleInFrustum>();
				if(vif != null) {
					vif.enabled = false;
					if(! vif.TurnOnReceiver) {
						ActivateOnStart[i].SendMessage("Interact");
					}
				}
			}
		}
		
		
		if(StartWithDisabledPlayers == true) {
			// Walks all four slots and skips any player whose input is a NetworkDummyInput.
			for(int i = 0; i < 4; ++i) {

				PlayerSlot player = m_gameSession.GetPlayer(i);

				if (player.SlotState == PlayerSlot.PlayableState.InGame && !(player.AssignedInput is Platform.NetworkDummyInput))
				{
					player.PlayerController.LimitPlayerInScreenBounds(false);
					player.PlayerController.LimitPlayerInGamePlayLane(false);
				}
			}
		}
	}
	
	// Esperar a camera navegar por um tempo antes de habilitar o Player pra voltar.
	IEnumerator EnableCamera() {
		// WaitForSeconds counts scaled game time.
		yield return new WaitForSeconds( 1.0f );
		
		
		if(m_camTarget!= null){
			m_camTarget.PauseProcessing(false);
		}
		
		if(cam_mainCamera!= null){
			cam_mainCamera.b_ignoreAnyProcessing = false;
		}
		
		if(EventGameObject != null) {
			EventGameObject.SetActive(true);
			VisibleInFrustum vif = EventGameObject.GetComponent<VisibleInFrustum>();
			if(vif != null) {
				vif.enabled = false;
			}
			// The event object must carry an AC.Cutscene, which is started at
			// StartCutsceneAtAction.
			EventGameObject.GetComponent<AC.Cutscene>().Interact(StartCutsceneAtAction);
		}
	}
	
	
	// Update is called once per frame
	void Update () {

		// This also turns false once the one-time start below has run.
		if(m_overrideFirstEvent == false){
			return;
		}
	
		if(gameStarted == false){
			// Checked every frame until the GUI reports its Main view state.
			if(inGameGUI.CurrentGameState == InGameGUI.ViewState.Main){
				
				//Abre a cutscene e Ativa a camera pra progressão após a cutscene
				if(m_cutscene != null && m_cutscene.enabled){
					m_cutscene.Interact();
					// EnableCamera runs in both branches; only this object's own cutscene depends
					// on being present and enabled.
					StartCoroutine(EnableCamera());
				}else{
					StartCoroutine(EnableCamera());
				}
				
				//Libera os inputs dos players e posiciona no posicionamento predefinido.
				for(int i = 0; i < 4; ++i) {
					PlayerSlot player = m_gameSession.GetPlayer(i);

					if (player.SlotState == PlayerSlot.PlayableState.InGame && !(player.AssignedInput is Platform.NetworkDummyInput))
					{
						player.PlayerController.input_playerInput.InputLocked(false);					
						
						// SlotIdx, not the loop index, picks the spawn transform.
						if (player.SlotIdx == 0 && PlayerOneSpawnPosition != null) {
							player.PlayerController.transform.position = PlayerOneSpawnPosition.position;
						} else if (player.SlotIdx == 1 && PlayerTwoSpawnPosition != null) {
							player.PlayerController.transform.position = PlayerTwoSpawnPosition.position;
						} else if (player.SlotIdx == 2 && PlayerThreeSpawnPosition != null) {
							player.PlayerController.transform.position = PlayerThreeSpawnPosition.position;
						} else if (player.SlotIdx == 3 && PlayerFourSpawnPosition != null) {
							player.PlayerController.transform.position = PlayerFourSpawnPosition.position;
						}
					}
				}
				
				//Desabilita o ignorar cutscenes, pra ter certeza que a cutscene vai tocar.
				gameStarted = true;

				// Clearing the instance field stops Update here, while the static
				// OverrideFirstEvent keeps its value.
				m_overrideFirstEvent = false;
			}
		}
	}
}
